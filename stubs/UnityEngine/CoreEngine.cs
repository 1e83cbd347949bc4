// Stand-in for Unity's player loop and its static services: the frame loop, scenes (Application), Resources (and TextAsset), Time, Screen, Input, Debug, LayerMask, SystemInfo.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;

namespace UnityEngine {

	/// <summary>The engine's loop and bookkeeping. The player and the tests call RunFrame; the player registers scenes.</summary>
	public static class Engine {
		static readonly List<GameObject> objects = new List<GameObject>();
		static readonly List<KeyValuePair<Object, float>> pendingDestroys = new List<KeyValuePair<Object, float>>();
		static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
		static readonly Dictionary<string, MethodInfo> methodCache = new Dictionary<string, MethodInfo>();
		static string pendingLevel;
		internal static bool BuildingAssets;
		/// <summary>Errors and exceptions logged since the last Reset, for the tests.</summary>
		public static readonly List<string> Errors = new List<string>();

		sealed class Scope : IDisposable { readonly bool old; public Scope() { old = BuildingAssets; BuildingAssets = true; } public void Dispose() { BuildingAssets = old; } }
		/// <summary>GameObjects created inside this scope are assets (prefabs, bundle contents): not in the scene.</summary>
		public static IDisposable AssetScope() { return new Scope(); }

		public static void RegisterScene(string name, Action build) { scenes[name] = build; }

		internal static void Register(GameObject go) { lock (objects) objects.Add(go); }
		/// <summary>The scene's objects, active or not, in creation order.</summary>
		public static List<GameObject> SceneObjects() { lock (objects) return objects.Where(g => !g.isAsset && !g.destroyed).ToList(); }
		static IEnumerable<MonoBehaviour> Behaviours() {
			foreach (GameObject g in SceneObjects())
				foreach (Component c in g.components.ToArray())
					if (c is MonoBehaviour mb) yield return mb;
		}
		static bool Live(MonoBehaviour mb) { return !mb.destroyed && mb.enabled && mb.gameObjectRef.activeInHierarchy; }
		static bool AwaitsStart(MonoBehaviour mb) { return mb.awoken && !mb.started && Live(mb); }

		/// <summary>True while a WWW loads (or has just ended unseen), a scene load is pending, or a live behaviour built this frame has yet to start.</summary>
		public static bool Busy { get { return pendingLevel != null || WWW.Loading || Behaviours().Any(AwaitsStart); } }

		/// <summary>Runs one frame: Start, FixedUpdate, Update, LateUpdate, coroutines, end-of-frame coroutines, destroys, a pending scene load.</summary>
		public static void RunFrame() {
			Time.frameCount++;
			Time.time += Time.deltaTime;
			for (int pass = 0; pass < 10; pass++) {
				var toStart = Behaviours().Where(AwaitsStart).ToList();
				if (toStart.Count == 0) break;
				foreach (MonoBehaviour mb in toStart) {
					if (mb.started || !Live(mb)) continue;
					mb.started = true;
					Call(mb, "Start");
				}
			}
			// FixedUpdate runs exactly once per frame here, just before Update. Unity runs it as
			// many times as whole fixed steps fit in the frame, which may be zero or several.
			foreach (string message in new[] { "FixedUpdate", "Update", "LateUpdate" })
				foreach (MonoBehaviour mb in Behaviours().ToList())
					if (mb.started && Live(mb)) Call(mb, message);
			RunCoroutines(false);
			RunCoroutines(true);
			float now = Time.time;
			List<Object> due;
			lock (pendingDestroys) {
				due = pendingDestroys.Where(p => p.Value <= now).Select(p => p.Key).ToList();
				pendingDestroys.RemoveAll(p => p.Value <= now);
			}
			foreach (Object o in due) if (o) DestroyNow(o);
			Input.EndFrame();
			if (pendingLevel != null) { string level = pendingLevel; pendingLevel = null; LoadScene(level); }
		}

		static void RunCoroutines(bool endOfFrame) {
			foreach (MonoBehaviour mb in Behaviours().ToList())
				foreach (Coroutine co in mb.coroutines.ToList())
					if (!co.done && !mb.destroyed && mb.gameObjectRef.activeInHierarchy && co.Ready(endOfFrame)) co.Step();
		}

		/// <summary>Destroys every scene object, kept ones too, and forgets pending work: a fresh engine for the next test.</summary>
		public static void Reset() {
			foreach (GameObject g in SceneObjects()) if (g.transform.parentRef == null && g) DestroyNow(g);
			lock (objects) objects.RemoveAll(g => g.destroyed || !g.isAsset);
			lock (pendingDestroys) pendingDestroys.Clear();
			pendingLevel = null;
			Application.loadedLevelName = "";
			Time.time = 0; Time.frameCount = 0; Time.timeScale = 1f;
			Input.EndFrame();
			Screen.width = 720; Screen.height = 1280;
			lock (Errors) Errors.Clear();
		}

		internal static void RequestLevel(string name) {
			if (!scenes.ContainsKey(name)) { Debug.LogError("Level '" + name + "' (-1) couldn't be loaded because it has not been added to the build settings."); return; }
			pendingLevel = name;
		}

		/// <summary>Loads a scene now: destroys the roots not kept by DontDestroyOnLoad, then builds the registered scene.</summary>
		public static void LoadScene(string name) {
			foreach (GameObject g in SceneObjects())
				if (g.transform.parentRef == null && !g.keptOnLoad && g) DestroyNow(g);
			Application.loadedLevelName = name;
			scenes[name]();
		}

		internal static void Awaken(Component c) {
			if (!(c is MonoBehaviour mb) || mb.awoken) return;
			mb.awoken = true;
			Call(mb, "Awake");
			if (mb.enabled && !mb.destroyed && mb.gameObjectRef.activeInHierarchy) Call(mb, "OnEnable");
		}
		internal static void Activated(GameObject go) {
			foreach (Component c in go.components.ToArray()) {
				if (!(c is MonoBehaviour mb) || mb.destroyed) continue;
				if (!mb.awoken) Awaken(mb);
				else if (mb.enabled) Call(mb, "OnEnable");
			}
		}
		internal static void Deactivated(GameObject go) {
			foreach (Component c in go.components.ToArray()) {
				if (!(c is MonoBehaviour mb) || !mb.awoken) continue;
				mb.StopAllCoroutines();
				if (mb.enabled) Call(mb, "OnDisable");
			}
		}
		internal static void EnabledChanged(Behaviour b, bool value) {
			if (b is MonoBehaviour mb && mb.awoken) Call(mb, value ? "OnEnable" : "OnDisable");
		}
		/// <summary>After a parent change: wasActive lists the moved subtree's objects that were active before (null if none were).</summary>
		internal static void Reparented(GameObject go, List<GameObject> wasActive) {
			if (go.isAsset) return;
			bool now = go.activeInHierarchy;
			if (now && wasActive == null) foreach (GameObject g in go.transform.Subtree()) { if (g.activeInHierarchy) Activated(g); }
			else if (!now && wasActive != null) foreach (GameObject g in wasActive) Deactivated(g);
		}

		internal static void ScheduleDestroy(Object obj, float delay) { lock (pendingDestroys) pendingDestroys.Add(new KeyValuePair<Object, float>(obj, Time.time + delay)); }

		internal static void DestroyNow(Object obj) {
			if (obj.destroyed) return;
			if (obj is GameObject go) {
				bool active = go.activeInHierarchy;
				foreach (Transform child in go.transform.children.ToArray()) DestroyNow(child.gameObjectRef);
				foreach (Component c in go.components.ToArray()) DestroyComponent(c, active);
				go.destroyed = true;
				if (go.transform.parentRef != null) go.transform.parentRef.children.Remove(go.transform);
				lock (objects) objects.Remove(go);
			} else if (obj is Transform) {
				Debug.LogError("Destroying the transform component is not allowed.");
			} else if (obj is Component comp) {
				DestroyComponent(comp, comp.gameObjectRef.activeInHierarchy);
				comp.gameObjectRef.components.Remove(comp);
			} else obj.destroyed = true;
		}
		static void DestroyComponent(Component c, bool active) {
			if (c is MonoBehaviour mb && mb.awoken && !mb.destroyed) {
				mb.StopAllCoroutines();
				if (active && mb.enabled) Call(mb, "OnDisable");
				Call(mb, "OnDestroy");
			}
			c.destroyed = true;
		}

		// ---- messages by name ----

		internal static MethodInfo FindMessage(Type type, string name, object value) {
			string key = type.FullName + "|" + name + "|" + (value == null ? "" : value.GetType().FullName);
			lock (methodCache) {
				if (methodCache.TryGetValue(key, out MethodInfo cached)) return cached;
				MethodInfo found = null, noArgs = null;
				for (Type t = type; t != null && t != typeof(MonoBehaviour) && found == null; t = t.BaseType)
					foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
						if (m.Name != name) continue;
						ParameterInfo[] ps = m.GetParameters();
						if (ps.Length == 0 && noArgs == null) noArgs = m;
						else if (ps.Length == 1 && (value == null ? !ps[0].ParameterType.IsValueType : ps[0].ParameterType.IsInstanceOfType(value))) { found = m; break; }
					}
				return methodCache[key] = found ?? noArgs;
			}
		}
		static void Call(MonoBehaviour mb, string message) {
			MethodInfo m = FindMessage(mb.GetType(), message, null);
			if (m != null && m.GetParameters().Length == 0) Invoke(mb, m, null);
		}
		internal static void Invoke(Component target, MethodInfo m, object[] args) {
			try {
				object result = m.Invoke(target, args);
				if (result is IEnumerator e && target is MonoBehaviour mb && !mb.destroyed) mb.StartCoroutine(e);
			} catch (TargetInvocationException e) {
				Debug.LogException(e.InnerException ?? e);
			}
		}

		// ---- Instantiate ----

		internal static Object Clone(Object original) {
			if (!original) throw new ArgumentException("The Object you want to instantiate is null.");
			if (original is GameObject || original is Component) {
				GameObject src = original is Component oc ? oc.gameObjectRef : (GameObject)original;
				var map = new Dictionary<Object, Object>();
				GameObject copy = CopyTree(src, map);
				copy.name = src.name + "(Clone)";
				foreach (var pair in map.ToList())
					if (pair.Key is Component sc && !(sc is Transform)) CopyFields(sc, pair.Value, map);
				if (!copy.isAsset) foreach (GameObject g in copy.transform.Subtree().ToList()) if (g.activeInHierarchy) Activated(g);
				return map[original];
			}
			ConstructorInfo copyCtor = original.GetType().GetConstructor(new[] { original.GetType() });
			if (copyCtor != null) { Object o = (Object)copyCtor.Invoke(new object[] { original }); o.name = original.name + "(Clone)"; return o; }
			Object clone = (Object)typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(original, null);
			clone.name = original.name + "(Clone)";
			return clone;
		}

		static GameObject CopyTree(GameObject src, Dictionary<Object, Object> map) {
			GameObject go;
			bool wasActive = src.activeSelfFlag;
			go = new GameObject(src.name) { tag = src.tag, layer = src.layer };
			go.activeSelfFlag = wasActive;
			map[src] = go;
			map[src.transform] = go.transform;
			go.transform.localPosition = src.transform.localPosition;
			go.transform.localRotation = src.transform.localRotation;
			go.transform.localScale = src.transform.localScale;
			foreach (Component c in src.components) {
				if (c is Transform || c.destroyed) continue;
				Component nc = (Component)Activator.CreateInstance(c.GetType(), true);
				nc.gameObjectRef = go;
				go.components.Add(nc);
				map[c] = nc;
				if (c is Behaviour b) ((Behaviour)nc).enabledRaw = b.enabled;
			}
			foreach (Transform child in src.transform.children) {
				GameObject cc = CopyTree(child.gameObjectRef, map);
				cc.transform.parentRef = go.transform;
				go.transform.children.Add(cc.transform);
			}
			return go;
		}

		static readonly HashSet<Type> engineBases = new HashSet<Type> { typeof(Object), typeof(Component), typeof(Behaviour), typeof(MonoBehaviour), typeof(Transform) };

		static void CopyFields(object from, object to, Dictionary<Object, Object> map) {
			for (Type t = from.GetType(); t != null && !engineBases.Contains(t) && t != typeof(object); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
					if (f.IsInitOnly || f.IsNotSerialized || !(f.IsPublic || f.IsDefined(typeof(SerializeField), true))) continue;
					if (!Serializable(f.FieldType)) continue;
					f.SetValue(to, CopyValue(f.GetValue(from), map));
				}
		}
		static bool Serializable(Type t) {
			if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
			if (t.IsArray) return Serializable(t.GetElementType());
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Serializable(t.GetGenericArguments()[0]);
			if (typeof(Delegate).IsAssignableFrom(t)) return false;
			return t.IsValueType || t.IsSerializable;
		}
		static object CopyValue(object v, Dictionary<Object, Object> map) {
			if (v == null) return null;
			if (v is Object o) return map.TryGetValue(o, out Object mapped) ? mapped : o;
			Type t = v.GetType();
			if (t.IsPrimitive || t.IsEnum || v is string) return v;
			if (v is Array a) {
				Array na = Array.CreateInstance(t.GetElementType(), a.Length);
				for (int i = 0; i < a.Length; i++) na.SetValue(CopyValue(a.GetValue(i), map), i);
				return na;
			}
			if (v is IList list && t.IsGenericType) {
				IList nl = (IList)Activator.CreateInstance(t);
				foreach (object item in list) nl.Add(CopyValue(item, map));
				return nl;
			}
			if (t.IsValueType) return v;
			object copy = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(v, null);
			for (Type ct = t; ct != null && ct != typeof(object); ct = ct.BaseType)
				foreach (FieldInfo f in ct.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (!f.IsNotSerialized && Serializable(f.FieldType)) f.SetValue(copy, CopyValue(f.GetValue(v), map));
			return copy;
		}
	}

	public class AsyncOperation : YieldInstruction { }

	public static class Application {
		public static string loadedLevelName { get; internal set; } = "";
		public static void LoadLevel(string name) { Engine.RequestLevel(name); }
	}

	public class TextAsset : Object {
		public TextAsset(string text) { this.text = text; }
		public string text { get; }
	}

	public static class Resources {
		static readonly Dictionary<string, Object> assets = new Dictionary<string, Object>();
		/// <summary>Registers what Resources.Load returns for a path (the player registers the prefabs).</summary>
		public static void Register(string path, Object asset) { assets[path] = asset; }
		public static Object Load(string path) { return Load(path, typeof(Object)); }
		public static Object Load(string path, Type type) {
			if (!assets.TryGetValue(path, out Object asset) && path.StartsWith("Images/")) {
				// Art is not shipped: an image resource comes back as a blank placeholder texture.
				asset = new Texture2D(4, 4) { name = path.Substring(path.LastIndexOf('/') + 1) };
				assets[path] = asset;
			}
			return asset != null && type.IsInstanceOfType(asset) ? asset : null;
		}
		/// <summary>Nothing is held back from memory here, so there is nothing to unload.</summary>
		public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation(); }
		/// <summary>
		/// Does nothing in this stub. The asset stays registered, and Resources.Load keeps
		/// returning it.
		/// </summary>
		public static void UnloadAsset(Object assetToUnload) { }
	}

	public static class Time {
		static readonly Stopwatch clock = Stopwatch.StartNew();
		public static float timeScale = 1f;
		public static float time { get; internal set; }
		public static int frameCount { get; internal set; }
		/// <summary>
		/// Frames step by a fixed 1/60 s scaled by timeScale, not by measured time as in Unity.
		/// With timeScale 0, Time.time stands still.
		/// </summary>
		public static float deltaTime { get { return timeScale / 60f; } }
		/// <summary>
		/// The setter ignores its value, so fixed steps stay at 1/60 s. In Unity, setting
		/// fixedDeltaTime changes the fixed step.
		/// </summary>
		public static float fixedDeltaTime { get { return 1f / 60f; } set { } }
		public static float realtimeSinceStartup { get { return (float)clock.Elapsed.TotalSeconds; } }
	}

	public static class Screen {
		public static int width = 720;
		public static int height = 1280;
	}

	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }
	public struct Touch {
		public Vector2 position, deltaPosition;
		public float deltaTime;
		public int tapCount;
		public TouchPhase phase;
	}

	/// <summary>Input as the player last set it; it holds for one frame.</summary>
	public static class Input {
		static Touch[] frameTouches = new Touch[0];
		static bool mouseDown;
		static Vector2 mouseDelta;
		public static Vector3 mousePosition { get; private set; }
		/// <summary>Sets the touches (and the mouse, from the first touch) for the next frame.</summary>
		public static void SetTouches(params Touch[] touches) {
			frameTouches = touches;
			mouseDown = touches.Length > 0 && touches[0].phase != TouchPhase.Ended && touches[0].phase != TouchPhase.Canceled;
			if (touches.Length > 0) { mousePosition = touches[0].position; mouseDelta = touches[0].deltaPosition; }
		}
		internal static void EndFrame() { frameTouches = new Touch[0]; mouseDown = false; mouseDelta = Vector2.zero; }
		public static int touchCount { get { return frameTouches.Length; } }
		public static Touch GetTouch(int index) { return frameTouches[index]; }
		public static bool GetMouseButton(int button) { return button == 0 && mouseDown; }
		/// <summary>"Mouse X"/"Mouse Y": the pointer's movement this frame, at the default sensitivity of 0.1.</summary>
		public static float GetAxis(string axisName) {
			// Any axis other than Mouse X and Mouse Y gives 0 here. Unity throws an
			// ArgumentException for an axis that is not set up.
			if (axisName == "Mouse X") return mouseDelta.x * 0.1f;
			if (axisName == "Mouse Y") return mouseDelta.y * 0.1f;
			return 0f;
		}
	}

	public static class Debug {
		public static void Log(object message) { Console.Error.WriteLine(message); }
		public static void LogWarning(object message) { Console.Error.WriteLine("Warning: " + message); }
		public static void LogError(object message) { lock (Engine.Errors) Engine.Errors.Add("" + message); Console.Error.WriteLine("Error: " + message); }
		public static void LogException(Exception exception) { lock (Engine.Errors) Engine.Errors.Add(exception.ToString()); Console.Error.WriteLine("Exception: " + exception); }
	}

	public struct LayerMask {
		static readonly string[] layers = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "", "Model", "3DShow", "Invisible", "Erasure" };
		public static int NameToLayer(string layerName) { return Array.IndexOf(layers, layerName); }
	}

	public static class SystemInfo {
		public static bool supportsImageEffects { get { return true; } }
	}
}
