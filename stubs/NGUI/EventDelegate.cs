// Stand-in for NGUI's EventDelegate: a callback or a (target MonoBehaviour, method name, parameters) call made by reflection.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.ExceptionServices;
using UnityEngine;

[Serializable]
public class EventDelegate
{
	public delegate void Callback ();

	[Serializable]
	public class Parameter
	{
		public UnityEngine.Object obj;
		public string field;
		[NonSerialized] object mValue;
		[NonSerialized] bool mHasValue;

		public Parameter (UnityEngine.Object obj, string field) { this.obj = obj; this.field = field; }

		// An explicit value wins; otherwise obj's field or property named `field`, or obj itself when there is none.
		public object value
		{
			get
			{
				if (mHasValue) return mValue;
				if (obj == null) return null;
				if (!string.IsNullOrEmpty(this.field))
				{
					const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
					Type type = obj.GetType();
					PropertyInfo prop = type.GetProperty(this.field, flags);
					if (prop != null && prop.GetIndexParameters().Length == 0) return prop.GetValue(obj, null);
					FieldInfo fi = type.GetField(this.field, flags);
					if (fi != null) return fi.GetValue(obj);
				}
				return obj;
			}
			set { mValue = value; mHasValue = true; }
		}
	}

	public MonoBehaviour target;
	public string methodName;
	public Parameter[] parameters;
	public bool oneShot;
	[NonSerialized] Callback mCallback;

	public EventDelegate () { }
	public EventDelegate (Callback call) { mCallback = call; }
	public EventDelegate (MonoBehaviour target, string methodName) { this.target = target; this.methodName = methodName; }

	public bool Execute ()
	{
		if (mCallback != null) { mCallback(); return true; }
		if (target == null || string.IsNullOrEmpty(methodName)) return false;
		int wanted = parameters != null ? parameters.Length : 0;
		MethodInfo method = null;
		for (Type t = target.GetType(); t != null && method == null; t = t.BaseType)
		{
			foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
			{
				if (m.Name != methodName) continue;
				if (method == null || m.GetParameters().Length == wanted) method = m;
				if (m.GetParameters().Length == wanted) break;
			}
		}
		if (method == null)
		{
			Debug.LogError("EventDelegate: no method " + methodName + " on " + target.GetType().Name);
			return false;
		}
		ParameterInfo[] infos = method.GetParameters();
		object[] args = new object[infos.Length];
		for (int i = 0; i < infos.Length; ++i)
			args[i] = Convert((parameters != null && i < parameters.Length && parameters[i] != null) ? parameters[i].value : null, infos[i].ParameterType);
		try { method.Invoke(target, args); }
		catch (TargetInvocationException e) { ExceptionDispatchInfo.Capture(e.InnerException).Throw(); }
		return true;
	}

	// GameObject and Component parameters convert into each other, as NGUI's inspector binding allows.
	static object Convert (object v, Type type)
	{
		if (v == null) return type.IsValueType ? Activator.CreateInstance(type) : null;
		if (type.IsInstanceOfType(v)) return v;
		if (type == typeof(GameObject) && v is Component) return ((Component)v).gameObject;
		if (typeof(Component).IsAssignableFrom(type) && v is GameObject) return ((GameObject)v).GetComponent(type);
		if (v is IConvertible && typeof(IConvertible).IsAssignableFrom(type)) return System.Convert.ChangeType(v, type);
		return v;
	}

	bool Same (EventDelegate other)
	{
		if (other == null) return false;
		if (ReferenceEquals(this, other)) return true;
		if (mCallback != null || other.mCallback != null) return mCallback == other.mCallback;
		return target == other.target && methodName == other.methodName;
	}

	public static void Execute (List<EventDelegate> list)
	{
		if (list == null) return;
		foreach (EventDelegate del in list.ToArray())
		{
			if (del == null) { list.Remove(del); continue; }
			// NGUI's list Execute catches and logs an exception from one delegate and goes on with
			// the rest. Here the exception leaves the loop, so later delegates do not run and a
			// oneShot delegate is not removed.
			del.Execute();
			if (del.oneShot) list.Remove(del);
		}
	}

	public static EventDelegate Add (List<EventDelegate> list, Callback callback) { return Add(list, callback, false); }

	public static EventDelegate Add (List<EventDelegate> list, Callback callback, bool oneShot)
	{
		EventDelegate del = new EventDelegate(callback);
		del.oneShot = oneShot;
		return Add(list, del);
	}

	public static EventDelegate Add (List<EventDelegate> list, EventDelegate del)
	{
		if (list == null || del == null) return null;
		foreach (EventDelegate d in list) if (d != null && d.Same(del)) return d;
		list.Add(del);
		return del;
	}

	public static EventDelegate Set (List<EventDelegate> list, EventDelegate del)
	{
		if (list == null) return null;
		list.Clear();
		if (del != null) list.Add(del);
		return del;
	}
}
