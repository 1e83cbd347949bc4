// Stand-in for Unity's Android bridge (AndroidJavaClass, AndroidJavaObject) and the host activity behind it: calls are printed and recorded in AndroidHost.Calls.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;

namespace UnityEngine {

	public sealed class AndroidCall {
		public readonly string Method;
		public readonly object[] Args;
		public AndroidCall(string method, object[] args) { Method = method; Args = args ?? new object[0]; }
		public override string ToString() {
			return "host <- " + Method + "(" + string.Join(", ", Args.Select(a => a == null ? "null" : Convert.ToString(a, CultureInfo.InvariantCulture))) + ")";
		}
	}

	// The activity stand-in: every call made on it, in order. Lock Calls while reading it if loads may still run.
	public static class AndroidHost {
		public static readonly List<AndroidCall> Calls = new List<AndroidCall>();
		static int screenshotCount;

		public static void Clear() { lock (Calls) Calls.Clear(); }

		internal static object Receive(string method, object[] args, bool wantsAnswer) {
			var call = new AndroidCall(method, args);
			lock (Calls) {
				Calls.Add(call);
				Console.Out.WriteLine(call.ToString());
			}
			if (!wantsAnswer) return null;
			switch (method) {
				case "newScreenshotFile":
					return Path.Combine(Path.GetTempPath(), "screenshot-" + Environment.ProcessId + "-" + Interlocked.Increment(ref screenshotCount) + "-" + Guid.NewGuid().ToString("N").Substring(0, 8) + ".jpg");
				case "getAssetFiles": {
					string dir = args.Length > 0 ? args[0] as string : null;
					if (string.IsNullOrEmpty(dir) || !Directory.Exists(dir)) return "";
					return string.Join("@", Directory.GetFiles(dir).Select(Path.GetFileName).OrderBy(n => n, StringComparer.Ordinal));
				}
				case "getString":
					return "";
				default:
					throw new AndroidJavaException("java.lang.NoSuchMethodError: no non-static method \"" + method + "\" with a return value on the activity");
			}
		}
	}

	public sealed class AndroidJavaException : Exception {
		public AndroidJavaException(string message) : base(message) { }
	}

	public class AndroidJavaObject : IDisposable {
		readonly string className;
		bool disposed;

		internal AndroidJavaObject(string className) { this.className = className; }

		internal bool IsActivity { get { return className == "com.unity3d.player.UnityPlayerActivity"; } }

		protected void CheckAlive() {
			if (disposed) throw new ObjectDisposedException(className);
		}

		/// <summary>
		/// Any method name on the activity is accepted and only recorded, while Unity's Call throws
		/// AndroidJavaException when the Java class has no such method.
		/// </summary>
		public void Call(string methodName, params object[] args) {
			CheckAlive();
			if (!IsActivity) throw new AndroidJavaException("java.lang.NoSuchMethodError: " + className + "." + methodName);
			AndroidHost.Receive(methodName, args, false);
		}

		public ReturnType Call<ReturnType>(string methodName, params object[] args) {
			CheckAlive();
			if (!IsActivity) throw new AndroidJavaException("java.lang.NoSuchMethodError: " + className + "." + methodName);
			return (ReturnType)AndroidHost.Receive(methodName, args, true);
		}

		public FieldType GetStatic<FieldType>(string fieldName) {
			CheckAlive();
			// Only UnityPlayer.currentActivity resolves here, and every other static field throws;
			// Unity reads any static field the Java class has.
			if (className == "com.unity3d.player.UnityPlayer" && fieldName == "currentActivity" && typeof(FieldType) == typeof(AndroidJavaObject))
				return (FieldType)(object)new AndroidJavaObject("com.unity3d.player.UnityPlayerActivity");
			throw new AndroidJavaException("java.lang.NoSuchFieldError: no static field \"" + fieldName + "\" in class " + className);
		}

		public void Dispose() { disposed = true; }
	}

	public class AndroidJavaClass : AndroidJavaObject {
		public AndroidJavaClass(string className) : base(className) { }
	}
}
