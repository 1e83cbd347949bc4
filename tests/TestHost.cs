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

	/// <summary>What the run writes to standard output (or standard error).</summary>
	public static string Capture(Action run, bool stderr = false) {
		TextWriter old = stderr ? Console.Error : Console.Out;
		var w = new StringWriter();
		if (stderr) Console.SetError(w); else Console.SetOut(w);
		try { run(); } finally { if (stderr) Console.SetError(old); else Console.SetOut(old); }
		return w.ToString();
	}

	/// <summary>The lines the activity stand-in received, as `method(args)`.</summary>
	public static List<string> Calls() { lock (AndroidHost.Calls) return AndroidHost.Calls.Select(c => c.ToString().Substring("host <- ".Length)).ToList(); }

	public static void Frames(int n) { for (int i = 0; i < n; i++) Engine.RunFrame(); }

	public static string Data(string name) { return Path.Combine(AppContext.BaseDirectory, "data", name); }

	public static GameObject Find(string name) { return Engine.SceneObjects().FirstOrDefault(g => g.name == name); }

	public static Transform T(string name) { return Find(name).transform; }

	public static bool On(string name) { return Find(name).activeSelf; }

	/// <summary>Starts the player and enters the try-on scene.</summary>
	public static void StartTryon() {
		Start();
		Run("PlatformMessageHandler NotifyEnterCombineTryonScene x");
	}

	/// <summary>The host's NotifyAddModel line for a bundle (a name in tests/data, or a full path).</summary>
	public static string AddModel(string id, string bundle, int type, string extra = "") {
		string path = Path.IsPathRooted(bundle) ? bundle : Data(bundle);
		return "PlatformMessageHandler NotifyAddModel {\"id\":\"" + id + "\",\"path\":\"" + path + "\",\"type\":" + type + extra + "}";
	}

	/// <summary>Enters the scene ("CombineTryon" or "3DShow") and adds the bundle as model "m" of the type, running frames (at most about 2 s) until it is placed or an error is logged.</summary>
	public static void StartWithModel(string scene, string bundle, int type = 1) {
		Start();
		Run("PlatformMessageHandler NotifyEnter" + scene + "Scene x", AddModel("m", bundle, type));
		WaitFor(() => Engine.Errors.Count > 0 || Calls().Any(c => c.StartsWith("onModelLoadFinished")));
		Frames(1);
	}

	/// <summary>Runs frames until the condition holds, for at most about the given seconds of real time.</summary>
	public static bool WaitFor(Func<bool> done, double seconds = 5) {
		var clock = System.Diagnostics.Stopwatch.StartNew();
		while (!done()) {
			if (clock.Elapsed.TotalSeconds > seconds) return false;
			Engine.RunFrame();
			System.Threading.Thread.Sleep(1);
		}
		return true;
	}

	/// <summary>A folder for the files the tests make.</summary>
	public static readonly string TempDir = Directory.CreateTempSubdirectory("tests-").FullName;

	/// <summary>A photo made now in TempDir: a colour ramp of the given size, PNG or JPEG by the name's extension.</summary>
	public static string Photo(string name, int width, int height) {
		Texture2D t = new Texture2D(width, height);
		for (int y = 0; y < height; y++) for (int x = 0; x < width; x++) t.SetPixel(x, y, new Color((float)x / width, (float)y / height, 0.5f, 1));
		t.Apply();
		string path = Path.Combine(TempDir, name);
		File.WriteAllBytes(path, name.EndsWith(".png") ? t.EncodeToPNG() : t.EncodeToJPG());
		return path;
	}

	/// <summary>The objects tagged Model (of the model with that id, when given), shown or not, in the order they were built.</summary>
	public static List<GameObject> Models(string id = null) {
		return Engine.SceneObjects().Where(g => g.tag == "Model" && (id == null || g.GetComponent<TryonObjectManager>().id == id)).ToList();
	}

	/// <summary>The TryonObjectManager of a model's object (the i-th, for a pair).</summary>
	public static TryonObjectManager Model(string id, int i = 0) { return Models(id)[i].GetComponent<TryonObjectManager>(); }

	/// <summary>A model's object by name (the one holding TryonObjectManager, not a copy on show under ShowRoot).</summary>
	public static Transform ModelNamed(string name) {
		return Engine.SceneObjects().First(g => g.name == name && g.GetComponent<TryonObjectManager>() != null
			&& (g.transform.parent == null || g.transform.parent.name != "ShowRoot")).transform;
	}

	public static void Near(Vector3 want, Vector3 got) { Assert.True(Vector3.Distance(want, got) < 1e-3f, want.ToString("F4") + " != " + got.ToString("F4")); }

	public static void Near(Quaternion want, Quaternion got, float degrees = 0.01f) { Assert.True(Quaternion.Angle(want, got) < degrees, want.eulerAngles.ToString("F3") + " != " + got.eulerAngles.ToString("F3")); }
}
