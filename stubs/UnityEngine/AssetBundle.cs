// Stand-in for Unity's AssetBundle: a UTF-8 text file, one GameObject a line (path, component types, Type.field=value settings), built into assets on LoadAsset.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;

namespace UnityEngine {

	public class AssetBundle : Object {
		sealed class Setting {
			public Type type; public string memberName; public MemberInfo member; public Func<Func<string, GameObject>, object> value;
		}
		sealed class Entry {
			public int line; public string path; public readonly List<Type> components = new List<Type>(); public readonly List<Setting> settings = new List<Setting>();
		}

		readonly List<Entry> entries;
		readonly List<string> roots = new List<string>();
		readonly Dictionary<string, GameObject> built = new Dictionary<string, GameObject>();
		bool unloaded;

		AssetBundle(List<Entry> entries) {
			this.entries = entries;
			foreach (Entry e in entries) { string r = e.path.Split('/')[0]; if (!roots.Contains(r)) roots.Add(r); }
		}

		// Parses the text format; on a format error logs it and gives null, as Unity does for data that is no bundle.
		public static AssetBundle LoadFromMemory(byte[] binary) {
			List<Entry> list;
			string error = Read(binary, out list);
			if (error != null) {
				Debug.LogError(error);
				return null;
			}
			return new AssetBundle(list);
		}

		// Why the data is no bundle, or null when it is one.
		internal static string Check(byte[] binary) {
			List<Entry> list;
			return Read(binary, out list);
		}

		static string Read(byte[] binary, out List<Entry> list) {
			list = null;
			try {
				if (binary == null || binary.Length == 0) throw new FormatException("empty data");
				list = Parse(new UTF8Encoding(false, true).GetString(binary).TrimStart('\uFEFF'));
				if (list.Count == 0) throw new FormatException("no GameObject lines");
				return null;
			} catch (Exception e) when (e is FormatException || e is ArgumentException) {
				return "AssetBundle: data is not a valid bundle: " + e.Message;
			}
		}

		// Builds (once, cached) the asset rooted at name, exact name first then ignoring case; null when absent.
		public Object LoadAsset(string name, Type type) {
			if (unloaded || name == null) return null;
			string root = roots.FirstOrDefault(r => r == name) ?? roots.FirstOrDefault(r => string.Equals(r, name, StringComparison.OrdinalIgnoreCase));
			if (root == null) return null;
			GameObject go;
			// Build can throw a FormatException here (a setting on an abstract component the line
			// did not add, or an @path with no object in the asset). Such errors in the text come
			// out of LoadAsset when the asset is first built, not out of LoadFromMemory.
			if (!built.TryGetValue(root, out go) || go == null) built[root] = go = Build(root);
			if (type == null || type.IsAssignableFrom(typeof(GameObject))) return go;
			if (typeof(Component).IsAssignableFrom(type)) return go.GetComponent(type);
			return null;
		}

		// true also destroys the assets built from the bundle; the bundle object itself is gone afterwards.
		public void Unload(bool unloadAllLoadedObjects) {
			if (unloaded) return;
			unloaded = true;
			if (unloadAllLoadedObjects) foreach (GameObject go in built.Values) if (go != null) DestroyImmediate(go);
			built.Clear();
			DestroyImmediate(this);
		}

		GameObject Build(string root) {
			var map = new Dictionary<string, GameObject>();
			var mine = entries.Where(e => e.path == root || e.path.StartsWith(root + "/", StringComparison.Ordinal)).ToList();
			using (Engine.AssetScope()) {
				Func<string, GameObject> ensure = null;
				ensure = path => {
					GameObject g;
					if (map.TryGetValue(path, out g)) return g;
					int slash = path.LastIndexOf('/');
					g = new GameObject(slash < 0 ? path : path.Substring(slash + 1));
					if (slash >= 0) g.transform.SetParent(ensure(path.Substring(0, slash)).transform, false);
					map[path] = g;
					return g;
				};
				ensure(root);
				foreach (Entry e in mine) {
					GameObject go = ensure(e.path);
					foreach (Type t in e.components)
						if (t != typeof(Transform)) go.AddComponent(t);
					foreach (Setting s in e.settings)
						if (s.type != typeof(GameObject) && go.GetComponent(s.type) == null) {
							if (s.type.IsAbstract) throw new FormatException("line " + e.line + ": " + e.path + " has no " + s.type.Name);
							go.AddComponent(s.type);
						}
				}
				foreach (Entry e in mine) {
					GameObject go = map[e.path];
					Func<string, GameObject> resolve = p => {
						GameObject g;
						if (!map.TryGetValue(p, out g)) throw new FormatException("line " + e.line + ": no object at @" + p + " in asset " + root);
						return g;
					};
					foreach (Setting s in e.settings) {
						object target = s.type == typeof(GameObject) ? (object)go : go.GetComponent(s.type);
						object value = s.value(resolve);
						if (s.member == null) go.SetActive((bool)value);
						else if (s.member is FieldInfo f) f.SetValue(target, value);
						else ((PropertyInfo)s.member).SetValue(target, value);
					}
				}
			}
			return map[root];
		}

		static List<Entry> Parse(string text) {
			var list = new List<Entry>();
			string[] lines = text.Split('\n');
			for (int i = 0; i < lines.Length; i++) {
				string line = lines[i].Trim();
				if (line.Length == 0 || line.StartsWith("#")) continue;
				List<string> tokens = Tokenize(line, i + 1);
				var e = new Entry { line = i + 1, path = tokens[0].Trim('/') };
				if (e.path.Length == 0 || e.path.Split('/').Any(s => s.Length == 0)) throw new FormatException("line " + e.line + ": bad path '" + tokens[0] + "'");
				for (int k = 1; k < tokens.Count; k++) {
					string tok = tokens[k];
					int eq = tok.IndexOf('=');
					if (eq < 0) {
						Type t = ResolveType(tok);
						if (t == null || t == typeof(GameObject) || t.IsAbstract) throw new FormatException("line " + e.line + ": unknown component type '" + tok + "'");
						e.components.Add(t);
						continue;
					}
					string left = tok.Substring(0, eq), right = tok.Substring(eq + 1);
					int dot = left.LastIndexOf('.');
					if (dot <= 0) throw new FormatException("line " + e.line + ": setting '" + tok + "' is not Type.field=value");
					var s = new Setting { type = ResolveType(left.Substring(0, dot)), memberName = left.Substring(dot + 1) };
					if (s.type == null) throw new FormatException("line " + e.line + ": unknown type '" + left.Substring(0, dot) + "'");
					Type memberType;
					if (s.type == typeof(GameObject) && s.memberName == "active") memberType = typeof(bool);
					else {
						s.member = FindMember(s.type, s.memberName);
						if (s.member == null) throw new FormatException("line " + e.line + ": " + s.type.Name + " has no settable field or property '" + s.memberName + "'");
						memberType = s.member is FieldInfo fi ? fi.FieldType : ((PropertyInfo)s.member).PropertyType;
					}
					s.value = Converter(memberType, right, e.line);
					e.settings.Add(s);
				}
				list.Add(e);
			}
			return list;
		}

		// Splits on spaces and tabs; double quotes group text with spaces and are removed.
		static List<string> Tokenize(string line, int lineNo) {
			var tokens = new List<string>();
			var cur = new StringBuilder();
			bool quoted = false, any = false;
			foreach (char c in line) {
				if (c == '"') { quoted = !quoted; any = true; }
				else if (!quoted && (c == ' ' || c == '\t')) { if (any) tokens.Add(cur.ToString()); cur.Clear(); any = false; }
				else { cur.Append(c); any = true; }
			}
			if (quoted) throw new FormatException("line " + lineNo + ": unclosed quote");
			if (any) tokens.Add(cur.ToString());
			return tokens;
		}

		static MemberInfo FindMember(Type type, string name) {
			const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
			for (Type t = type; t != null; t = t.BaseType) {
				FieldInfo f = t.GetField(name, flags);
				if (f != null && !f.IsInitOnly) return f;
				PropertyInfo p = t.GetProperty(name, flags);
				if (p != null && p.CanWrite && p.GetIndexParameters().Length == 0) return p;
			}
			return null;
		}

		static readonly Dictionary<string, Type> typeCache = new Dictionary<string, Type>();

		// GameObject, then Component types of the engine assembly (UnityEngine namespace first), then of other loaded assemblies.
		static Type ResolveType(string name) {
			if (name == "GameObject") return typeof(GameObject);
			lock (typeCache) {
				Type t;
				if (typeCache.TryGetValue(name, out t)) return t;
				Assembly engine = typeof(GameObject).Assembly;
				t = FindIn(engine, name);
				if (t == null)
					foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies()) {
						if (a == engine || a.IsDynamic || !a.GetReferencedAssemblies().Any(r => r.Name == engine.GetName().Name)) continue;
						if ((t = FindIn(a, name)) != null) break;
					}
				if (t != null) typeCache[name] = t;
				return t;
			}
		}

		static Type FindIn(Assembly a, string name) {
			Type[] types;
			try { types = a.GetTypes(); } catch (ReflectionTypeLoadException e) { types = e.Types; }
			Type best = null;
			foreach (Type t in types) {
				if (t == null || !typeof(Component).IsAssignableFrom(t)) continue;
				if (t.FullName == name) return t;
				if (t.Name != name) continue;
				if (t.Namespace == "UnityEngine") return t;
				if (best == null) best = t;
			}
			return best;
		}

		// Turns the text after '=' into a value maker for the member's type; references (@path) resolve at build time.
		static Func<Func<string, GameObject>, object> Converter(Type t, string v, int line) {
			Func<string, FormatException> bad = why => new FormatException("line " + line + ": cannot use '" + v + "' as " + t.Name + (why == null ? "" : " (" + why + ")"));
			Type element = t.IsArray ? t.GetElementType() : t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>) ? t.GetGenericArguments()[0] : null;
			if (element != null) {
				var parts = (v.Length == 0 ? new string[0] : v.Split(';')).Select(p => Converter(element, p.Trim(), line)).ToArray();
				return r => {
					Array arr = Array.CreateInstance(element, parts.Length);
					for (int i = 0; i < parts.Length; i++) arr.SetValue(parts[i](r), i);
					if (t.IsArray) return arr;
					var list = (IList)Activator.CreateInstance(t);
					foreach (object o in arr) list.Add(o);
					return list;
				};
			}
			if (t == typeof(string)) return r => v;
			if (typeof(Object).IsAssignableFrom(t)) {
				if (v == "null") return r => null;
				if (v.StartsWith("@")) {
					string path = v.Substring(1).Trim('/');
					if (t.IsAssignableFrom(typeof(GameObject))) return r => r(path);
					if (!typeof(Component).IsAssignableFrom(t)) throw bad("references can point at GameObjects and components only");
					return r => {
						Component c = r(path).GetComponent(t);
						if (c == null) throw new FormatException("line " + line + ": @" + path + " has no " + t.Name);
						return c;
					};
				}
				if (t == typeof(Shader)) return r => Shader.Find(v);
				if (t == typeof(Material)) {
					// `name:texture` also gives it a blank placeholder main texture of that name.
					string[] nt = v.Split(new[] { ':' }, 2);
					return r => { Material m = new Material(Shader.Find("Standard")) { name = nt[0] }; if (nt.Length > 1) m.mainTexture = new Texture2D(4, 4) { name = nt[1] }; return m; };
				}
				// Art is not shipped: a texture field gets a blank placeholder texture of that name.
				if (typeof(Texture).IsAssignableFrom(t) && t.IsAssignableFrom(typeof(Texture2D))) { Texture tex = new Texture2D(4, 4) { name = v }; return r => tex; }
				throw bad("write @path, null, or a shader, material or texture name");
			}
			try {
				object constant;
				if (t.IsEnum) constant = Enum.Parse(t, v.Replace('|', ','), true);
				else if (t == typeof(bool)) constant = bool.Parse(v);
				else if (t.IsPrimitive || t == typeof(decimal)) constant = Convert.ChangeType(v, t, CultureInfo.InvariantCulture);
				else if (t.IsValueType) {
					float[] nums = v.Split(',').Select(p => float.Parse(p.Trim(), NumberStyles.Float, CultureInfo.InvariantCulture)).ToArray();
					ConstructorInfo ctor = t.GetConstructor(Enumerable.Repeat(typeof(float), nums.Length).ToArray());
					if (ctor == null) throw bad(t.Name + " takes no " + nums.Length + " numbers");
					constant = ctor.Invoke(nums.Cast<object>().ToArray());
				} else throw bad("unsupported type");
				return r => constant;
			} catch (Exception e) when (e is FormatException || e is ArgumentException || e is OverflowException || e is InvalidCastException) {
				if (e.Message.StartsWith("line ")) throw;
				throw bad(e.Message);
			}
		}
	}
}
