// Stand-in for Unity's WWW, WWWForm and Caching: real loads (file:// read, http(s):// GET or form POST) on a background task.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine {

	public class WWWForm {
		readonly List<Tuple<string, byte[], string, string>> files = new List<Tuple<string, byte[], string, string>>();
		readonly string boundary = "----WWWFormBoundary" + Guid.NewGuid().ToString("N");

		// Without a file name the part is called "file.dat"; without a type it is application/octet-stream.
		public void AddBinaryData(string fieldName, byte[] contents, string fileName = null, string mimeType = null) {
			files.Add(Tuple.Create(fieldName, contents ?? new byte[0], fileName ?? "file.dat", mimeType ?? "application/octet-stream"));
		}

		public Dictionary<string, string> headers {
			get {
				var h = new Dictionary<string, string>();
				h["Content-Type"] = "multipart/form-data; boundary=" + boundary;
				return h;
			}
		}

		public byte[] data {
			get {
				using (var ms = new MemoryStream()) {
					Action<string> w = s => { byte[] b = Encoding.UTF8.GetBytes(s); ms.Write(b, 0, b.Length); };
					foreach (var f in files) {
						w("--" + boundary + "\r\nContent-Disposition: form-data; name=\"" + f.Item1 + "\"; filename=\"" + f.Item3 + "\"\r\nContent-Type: " + f.Item4 + "\r\n\r\n");
						ms.Write(f.Item2, 0, f.Item2.Length);
						w("\r\n");
					}
					w("--" + boundary + "--\r\n");
					return ms.ToArray();
				}
			}
		}
	}

	public class WWW : CustomYieldInstruction, IDisposable {
		static readonly HttpClient http = new HttpClient();

		readonly CancellationTokenSource cancel = new CancellationTokenSource();
		readonly bool fromCache;
		byte[] result;
		string errorText;
		volatile bool done;
		volatile float progressValue;
		bool disposed;
		AssetBundle bundle;

		readonly string url;
		// Loads the player waits on (Engine.Busy): running ones, and ended ones for two frames unless their owner saw the end or disposed them.
		static readonly List<WWW> loading = new List<WWW>();
		int doneFrame = -1;
		internal static bool Loading {
			get {
				lock (loading) {
					foreach (WWW w in loading) if (w.done && w.doneFrame < 0) w.doneFrame = Time.frameCount;
					loading.RemoveAll(w => w.done && Time.frameCount > w.doneFrame + 2);
					return loading.Count > 0;
				}
			}
		}
		void Seen() { lock (loading) loading.Remove(this); }
		public override bool keepWaiting { get { return !isDone; } }

		public WWW(string url) { this.url = url; Start(null, null, null); }
		public WWW(string url, WWWForm form) { this.url = url; Start(form.data, form.headers, null); }

		WWW(string url, int version) {
			this.url = url; fromCache = true;
			byte[] cached = Caching.Get(url, version);
			if (cached != null) Finish(cached, null);
			// Data that is no bundle ends the load with an error and stays out of the cache.
			else Start(null, null, data => {
				string err = AssetBundle.Check(data);
				if (err == null) Caching.Put(url, version, data);
				return err;
			});
		}

		public static WWW LoadFromCacheOrDownload(string url, int version) { return new WWW(url, version); }

		public bool isDone { get { bool d = done; if (d) Seen(); return d; } }
		public float progress { get { return done ? 1f : progressValue; } }
		public string error { get { return done ? errorText : null; } }

		void Finish(byte[] data, string err) {
			result = data; errorText = err; done = true;
		}

		void Start(byte[] postData, Dictionary<string, string> headers, Func<byte[], string> onSuccess) {
			string u = url ?? "";
			lock (loading) loading.Add(this);
			CancellationToken token = cancel.Token;
			Task.Run(async () => {
				byte[] data = null; string err = null;
				try {
					if (u.StartsWith("file://", StringComparison.OrdinalIgnoreCase)) {
						string path = Uri.UnescapeDataString(u.Substring(7));
						if (File.Exists(path)) data = File.ReadAllBytes(path);
						else err = "Couldn't open file " + path;
					} else if (u.StartsWith("http://", StringComparison.OrdinalIgnoreCase) || u.StartsWith("https://", StringComparison.OrdinalIgnoreCase)) {
						var req = new HttpRequestMessage(postData != null ? HttpMethod.Post : HttpMethod.Get, u);
						if (postData != null) {
							req.Content = new ByteArrayContent(postData);
							foreach (var h in headers) req.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
						}
						using (HttpResponseMessage resp = await http.SendAsync(req, HttpCompletionOption.ResponseHeadersRead, token)) {
							long? total = resp.Content.Headers.ContentLength;
							using (Stream s = await resp.Content.ReadAsStreamAsync(token))
							using (var ms = new MemoryStream()) {
								byte[] buf = new byte[65536];
								int n;
								while ((n = await s.ReadAsync(buf, 0, buf.Length, token)) > 0) {
									ms.Write(buf, 0, n);
									if (total.HasValue && total.Value > 0) progressValue = Math.Min(0.99f, (float)ms.Length / total.Value);
								}
								data = ms.ToArray();
							}
							if (!resp.IsSuccessStatusCode) err = (int)resp.StatusCode + " " + resp.ReasonPhrase;
						}
					} else {
						err = "unsupported URL: " + u;
					}
				} catch (OperationCanceledException) {
					return;
				} catch (Exception e) {
					err = e.InnerException != null ? e.InnerException.Message : e.Message;
				}
				if (token.IsCancellationRequested) return;
				if (err == null && onSuccess != null) err = onSuccess(data);
				Finish(data, err);
			});
		}

		void CheckCached(string what) {
			if (fromCache) throw new InvalidOperationException("WWWCached data can only be accessed using the assetBundle property! (not " + what + ")");
		}

		public byte[] bytes {
			get { CheckCached("bytes"); return done && !disposed && result != null ? result : new byte[0]; }
		}

		public string text {
			get {
				byte[] b = bytes;
				int skip = b.Length >= 3 && b[0] == 0xEF && b[1] == 0xBB && b[2] == 0xBF ? 3 : 0;
				return Encoding.UTF8.GetString(b, skip, b.Length - skip);
			}
		}

		// A new Texture2D on each access, decoded from the bytes (8x8 red when they are not an image);
		// null before the load is done or after an error.
		public Texture2D texture {
			get {
				CheckCached("texture");
				if (!done || errorText != null || disposed) return null;
				Texture2D t = new Texture2D(2, 2);
				t.LoadImage(result);
				return t;
			}
		}

		// Parsed once from the bytes; null before the load is done, after an error, or when the data is no bundle.
		public AssetBundle assetBundle {
			get {
				if (ReferenceEquals(bundle, null) && done && errorText == null && !disposed) {
					bundle = AssetBundle.LoadFromMemory(result);
					if (bundle != null) bundle.name = Path.GetFileNameWithoutExtension(url.Split('?')[0]);
				}
				return bundle;
			}
		}

		public void Dispose() {
			if (disposed) return;
			disposed = true;
			Seen();
			if (!done) cancel.Cancel();
			result = null;
		}
	}

	// Keeps downloaded bundle data in memory per url and version, evicting the oldest entries past maximumAvailableDiskSpace.
	public static class Caching {
		static readonly List<KeyValuePair<string, byte[]>> entries = new List<KeyValuePair<string, byte[]>>();
		public static long maximumAvailableDiskSpace = 4L * 1024 * 1024 * 1024;

		static string Key(string url, int version) { return version + "\n" + url; }

		internal static byte[] Get(string url, int version) {
			string k = Key(url, version);
			lock (entries) foreach (var e in entries) if (e.Key == k) return e.Value;
			return null;
		}

		internal static void Put(string url, int version, byte[] data) {
			string k = Key(url, version);
			lock (entries) {
				entries.RemoveAll(e => e.Key == k);
				entries.Add(new KeyValuePair<string, byte[]>(k, (byte[])data.Clone()));
				long total = 0;
				foreach (var e in entries) total += e.Value.Length;
				while (entries.Count > 1 && total > maximumAvailableDiskSpace) { total -= entries[0].Value.Length; entries.RemoveAt(0); }
			}
		}

		/// <summary>
		/// Always returns true, while Unity's CleanCache returns false when cached data is in use
		/// and so cannot be removed.
		/// </summary>
		public static bool CleanCache() {
			lock (entries) entries.Clear();
			return true;
		}
	}
}
