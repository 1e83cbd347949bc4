// The host's part: starts the engine in a scene and runs the player's commands (host messages, gestures, clicks, typing, frames, dump).
using System;
using System.Globalization;
using System.Linq;
using System.Text;
using UnityEngine;

public static class Host {
	/// <summary>
	/// Set once the code-page encodings and the scenes are registered, so a later Start only resets
	/// the engine and loads the scene.
	/// </summary>
	static bool started;

	/// <summary>Registers the scenes and prefabs, loads the first scene and lets it settle.</summary>
	public static void Start(string firstScene) {
		if (!started) {
			// Lets Encoding.GetEncoding return the code-page encodings, which .NET does not
			// include by default.
			Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
			Scenes.Register();
			started = true;
		}
		Engine.Reset();
		Engine.LoadScene(firstScene);
		Settle();
	}

	/// <summary>Runs frames until, for a few frames, no load has been pending and every object built has started, so what waits on them has run (at most about a minute).</summary>
	public static void Settle() {
		var clock = System.Diagnostics.Stopwatch.StartNew();
		// quiet counts idle frames in a row, and a busy frame sets it back to 0: busy, idle, idle,
		// busy, idle, idle, idle stops after the seventh frame. Sixty seconds stop the loop
		// whether or not it is busy.
		for (int quiet = 0; quiet < 3 && clock.Elapsed.TotalSeconds < 60; ) {
			Engine.RunFrame();
			if (Engine.Busy) { quiet = 0; System.Threading.Thread.Sleep(1); }
			else quiet++;
		}
	}

	/// <summary>Runs one command line; false on quit.</summary>
	public static bool Execute(string line) {
		line = line.Trim();
		if (line.Length == 0 || line.StartsWith("#")) return true;
		// The line splits into at most three parts, the last keeping the rest of the line with its
		// spaces: "Canvas OnMsg a b" gives Canvas, OnMsg and "a b".
		string[] words = line.Split(new[] { ' ' }, 3, StringSplitOptions.RemoveEmptyEntries);
		// num parses with the invariant culture, so "200.5" reads the same in any locale.
		string[] nums = line.Split(' ', StringSplitOptions.RemoveEmptyEntries).Skip(1).ToArray();
		Func<int, float> num = i => float.Parse(nums[i], CultureInfo.InvariantCulture);
		// A missing or malformed argument throws and is logged, and the command still settles and
		// returns true.
		try {
			switch (words[0]) {
			case "quit": return false;
			case "frames":
				// frames, screen and dump return here without Settle, so frames runs exactly n
				// frames.
				for (int i = 0, n = int.Parse(words[1]); i < n; i++) Engine.RunFrame();
				return true;
			case "screen":
				Screen.width = int.Parse(nums[0]); Screen.height = int.Parse(nums[1]);
				return true;
			case "dump":
				Dump(words.Length > 1 ? line.Substring(5).Trim() : null);
				return true;
			case "click": {
				GameObject go = Find(line.Substring(6).Trim());
				if (go != null) go.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
				break;
			}
			case "type": {
				GameObject go = Find(words[1]);
				UnityEngine.UI.InputField field = go == null ? null : go.GetComponent<UnityEngine.UI.InputField>();
				if (field == null) Debug.LogError("type: no InputField on " + words[1]);
				else field.Type(words.Length > 2 ? words[2] : "");
				break;
			}
			case "tap": case "doubletap": case "longpress": case "drag": case "pinch": case "twist": case "down": case "move": case "up":
				Gestures.Run(words[0], nums.Select((s, i) => num(i)).ToArray());
				break;
			default: {
				// Any other command sends <method> to the named active object, with the rest of
				// the line as one string argument, or an empty string if there is none.
				GameObject go = GameObject.Find(words[0]);
				if (go == null) Debug.LogError("SendMessage: no active object named " + words[0]);
				else if (words.Length < 2) Debug.LogError("SendMessage: no method named for " + words[0]);
				else go.SendMessage(words[1], words.Length > 2 ? words[2] : "");
				break;
			}
			}
		} catch (Exception e) {
			Debug.LogException(e);
		}
		// Lets the loads and objects the command started finish before the next command runs.
		Settle();
		return true;
	}

	static GameObject Find(string name) {
		GameObject go = GameObject.Find(name);
		if (go == null) Debug.LogError("no active object named " + name);
		return go;
	}

	static void Dump(string name) {
		if (name != null) {
			GameObject go = GameObject.Find(name);
			if (go == null) Console.WriteLine("(no active object named " + name + ")");
			else Dump(go.transform, 0);
			return;
		}
		foreach (GameObject go in Engine.SceneObjects())
			if (go.transform.parent == null) Dump(go.transform, 0);
	}

	static void Dump(Transform t, int depth) {
		var comps = t.GetComponents<Component>().Where(c => !(c is Transform)).Select(c => c.GetType().Name);
		Console.WriteLine(new string(' ', depth * 2) + t.name + (t.gameObject.activeSelf ? "" : " [inactive]")
			+ " pos" + t.position + " rot" + t.eulerAngles + " scale" + t.localScale
			+ (comps.Any() ? " {" + string.Join(", ", comps) + "}" : ""));
		// Details sit two spaces deeper than the object's children: at depth 1 the children start
		// at column 4 and the details at column 6.
		string pad = new string(' ', depth * 2 + 4);
		Renderer renderer = t.GetComponent<Renderer>();
		if (renderer != null)
			foreach (Material m in renderer.sharedMaterials.Where(m => m != null))
				Console.WriteLine(pad + "material " + m.name + " queue " + m.renderQueue + (m.mainTexture != null ? " texture " + m.mainTexture.name : "")
					+ string.Concat(m.GetPropertyNames(MaterialPropertyType.Float).Select(p => " " + p + "=" + m.GetFloat(p).ToString(CultureInfo.InvariantCulture))));
		UIPopupList popup = t.GetComponent<UIPopupList>();
		if (popup != null) Console.WriteLine(pad + "items " + string.Join(", ", popup.items) + "; value " + popup.value);
		foreach (Transform c in t) Dump(c, depth + 1);
	}
}
