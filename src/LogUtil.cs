/*
 * Thin logging wrapper around UnityEngine.Debug that prefixes each message with a tag and lets one
 * static switch silence all output. It also provides formatters that print Unity vectors and
 * quaternions as comma-separated tuples.
 */
using System;

using System.Text;
using UnityEngine;


public sealed class LogUtil
{
	/// <summary>
	/// Shared by all callers; setting it to false mutes Log, LogError, LogWarning and LogException
	/// alike, but not the string formatters.
	/// </summary>
	public static bool isPrintLog = true;

	public static void Log(string tag, string message)
	{
		if (isPrintLog)
		{
			// A tag "Net" and a message "ok" are logged as "Net ==> ok".
			UnityEngine.Debug.Log(tag + " ==> " + message);
		}
	}

	public static void LogError(string tag, string message)
	{
		if (isPrintLog)
		{
			UnityEngine.Debug.LogError(tag + " ==> " + message);
		}
	}

	public static void LogWarning(string tag, string message)
	{
		if (isPrintLog)
		{
			UnityEngine.Debug.LogWarning(tag + " ==> " + message);
		}
	}

	public static void LogException(Exception excepton)
	{
		if (isPrintLog)
		{
			UnityEngine.Debug.LogException(excepton);
		}
	}

	/// <summary>
	/// Only builds the text and logs nothing; it has no space before the arrow, so it gives
	/// "Net==&gt; ok".
	/// </summary>
	public static string GetLogMessage(string tag, string message)
	{
		return tag + "==> " + message;
	}

	/// <summary>
	/// StringBuilder formats each float in the current culture, so (1.5, 2) prints as "(1.5,2)"
	/// where the decimal mark is a point.
	/// </summary>
	public static string GetVector2Text(Vector2 vector2)
	{
		StringBuilder sb = new StringBuilder();
		sb.Append('(');
		sb.Append(vector2.x).Append(',');
		sb.Append(vector2.y);
		sb.Append(')');

		return sb.ToString();
	}

	public static string GetVector3Text(Vector3 vector3)
	{
		StringBuilder sb = new StringBuilder();
		sb.Append('(');
		sb.Append(vector3.x).Append(',');
		sb.Append(vector3.y).Append(',');
		sb.Append(vector3.z);
		sb.Append(')');
		return sb.ToString();
	}

	public static string GetVector4Text(Vector4 vector4)
	{
		StringBuilder sb = new StringBuilder();
		sb.Append('(');
		sb.Append(vector4.x).Append(',');
		sb.Append(vector4.y).Append(',');
		sb.Append(vector4.z).Append(',');
		sb.Append(vector4.w);
		sb.Append(')');
		return sb.ToString();
	}

	public static string GetQuaternionText(Quaternion quaternion)
	{
		StringBuilder sb = new StringBuilder();
		sb.Append('(');
		sb.Append(quaternion.x).Append(',');
		sb.Append(quaternion.y).Append(',');
		sb.Append(quaternion.z).Append(',');
		sb.Append(quaternion.w);
		sb.Append(')');
		return sb.ToString();
	}
}
