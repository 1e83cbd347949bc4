using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Drives the player as the host does, from a fresh engine and fresh static state in the scripts.</summary>
public static class TestHost {
	static Dictionary<FieldInfo, object> initial;

	/// <summary>Starts the player in a scene, with the scripts' static fields back at their initial values.</summary>
	public static void Start(string scene = "Opening") {
		if (initial == null) {
			initial = new Dictionary<FieldInfo, object>();
			foreach (Type t in typeof(CombineTryonController).Assembly.GetTypes()) {
				if (t.IsGenericTypeDefinition) continue;
				System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(t.TypeHandle);
				foreach (FieldInfo f in t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (!f.IsLiteral && !f.IsInitOnly) initial[f] = Fresh(f.GetValue(null));
			}
		}
		Engine.Reset();  // first, so what the old scene's OnDestroy sets up (e.g. a new erasure object) is dropped with the statics
		foreach (var pair in initial) pair.Key.SetValue(null, Fresh(pair.Value));
		Caching.CleanCache();
		AndroidHost.Clear();
		Host.Start(scene);
	}

	/// <summary>A copy of a static field's initial value that the run may change without touching the kept one.</summary>
	static object Fresh(object v) {
		if (v == null || v is string || v.GetType().IsValueType || v is Delegate) return v;
		if (v is System.Collections.IDictionary d) {
			var nd = (System.Collections.IDictionary)Activator.CreateInstance(v.GetType());
			foreach (System.Collections.DictionaryEntry e in d) nd[e.Key] = e.Value;
			return nd;
		}
		if (v is System.Collections.IList l && !(v is Array)) {
			var nl = (System.Collections.IList)Activator.CreateInstance(v.GetType());
			foreach (object o in l) nl.Add(o);
			return nl;
		}
		return typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(v, null);
	}

	public static void Run(params string[] commands) { foreach (string c in commands) Host.Execute(c); }

	/// <summary>The lines the activity stand-in received, as `method(args)`.</summary>
	public static List<string> Calls() { lock (AndroidHost.Calls) return AndroidHost.Calls.Select(c => c.ToString().Substring("host <- ".Length)).ToList(); }

	public static void Frames(int n) { for (int i = 0; i < n; i++) Engine.RunFrame(); }

	public static string Data(string name) { return Path.Combine(AppContext.BaseDirectory, "data", name); }

	public static GameObject Find(string name) { return Engine.SceneObjects().FirstOrDefault(g => g.name == name); }
}
