/*
 * Gives data classes a readable, indented dump of their public instance fields through reflection,
 * nesting other BaseData objects and arrays. ToString returns this dump, which is empty while
 * LogUtil.isPrintLog is false.
 */
using UnityEngine;
using System.Text;
using System.Reflection;
using System;

public class BaseData
{
	/// <summary>
	/// True while this object's fields are being written, so a field that refers back to it is
	/// named and not entered again.
	/// </summary>
	private bool mLogging;

	public BaseData()
	{
	}

	public override string ToString()
	{
		return ToLogString();
	}

	public string ToLogString()
	{
		StringBuilder sb = new StringBuilder();
		if (LogUtil.isPrintLog) {
			logDataString (sb, string.Empty, string.Empty);
		}
		return sb.ToString ();
	}

	private void logDataString(StringBuilder sb, string name, string preSpace)
	{
		string newSpace = preSpace+"  ";

		// GetFields with no flags returns public fields only, so private state such as mLogging
		// never appears in the output.
		FieldInfo[] fields = this.GetType().GetFields();
		if (string.IsNullOrEmpty(name))
		{
			sb.Append(preSpace).Append(this.GetType().Name).Append(":{").Append('\n');
		}
		else
		{
			sb.Append(preSpace).Append(name).Append(':').Append(this.GetType().Name).Append(":{").Append('\n');
		}
		// A re-entered object prints as an empty block, e.g. a field pointing back to its parent
		// shows as "name:Type:{" followed directly by "}".
		if (mLogging)
		{
			sb.Append(preSpace).Append('}').Append('\n');
			return;
		}
		mLogging = true;
		try
		{
			foreach (FieldInfo field in fields)
			{
				if (field.IsStatic) continue;
				object value = field.GetValue(this);
				logObjectString(sb, field.Name, value, newSpace);
			}
		}
		finally
		{
			mLogging = false;
		}
		// The hash code follows the fields; equal codes in one dump match a re-entered empty block
		// with its full entry.
		logObjectString(sb, "HashCode", GetHashCode(), newSpace);
		sb.Append(preSpace).Append('}').Append('\n');
	}

	private void logObjectString(StringBuilder sb, string name, object value, string preSpace)
	{
		if (value != null)
		{
			if (value is BaseData)
			{
				BaseData data = value as BaseData;
				data.logDataString(sb, name, preSpace);
				return;
			}
			else if (value.GetType().IsArray)
			{
				Array array = value as Array;
				logArray(sb, name, array, preSpace);
				return;
			}
		}
		// Null and plain values fall through to here and print as name:value using their ToString;
		// for a null, nothing follows the colon.
		sb.Append(preSpace).Append(name).Append(":").Append(value).Append('\n');
	}

	private void logArray(StringBuilder sb, string arrayName, Array array, string preSpace)
	{
		string newSpace = preSpace+"  ";
		sb.Append(preSpace).Append(arrayName).Append(":[").Append('\n');
		// foreach visits every element of an array of any rank, row by row.
		foreach (object obj in array)
		{
			if (obj != null && obj is BaseData)
			{
				BaseData data = obj as BaseData;
				data.logDataString(sb, string.Empty, newSpace);
			}
			else
			{
				sb.Append(newSpace).Append(obj).Append(',').Append('\n');
			}
		}
		sb.Append(preSpace).Append(']').Append('\n');
	}
}
