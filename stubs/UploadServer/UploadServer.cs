// Stand-in for the web side's upload server that receives a try-on capture (the POST that
// CombineTryonController.postScreenShotDataCoroutine sends when a capture is given an http url):
// accepts the multipart field `combine_img` at /upload, saves the image in a folder, and answers
// the JSON UploadResponse reads: {"resultCode":0,"datas":"<saved file name>"}, a non-zero resultCode
// with "error" when the image can't be had or saved, or an error status (404, 405) for another path
// or method. Listens on 127.0.0.1 only.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

public sealed class UploadServer : IDisposable {
	readonly HttpListener listener = new HttpListener();
	readonly string folder;
	int count;

	/// <summary>The url to post to.</summary>
	public string Url { get; }

	/// <summary>Starts listening on 127.0.0.1:port (0: a free port), saving into folder.</summary>
	public UploadServer(string folder, int port = 0) {
		this.folder = Path.GetFullPath(folder);
		if (port == 0) {
			var probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			port = ((IPEndPoint)probe.LocalEndpoint).Port;
			probe.Stop();
		}
		listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
		listener.Start();
		Url = "http://127.0.0.1:" + port + "/upload";
		new Thread(Serve) { IsBackground = true }.Start();
	}

	void Serve() {
		while (listener.IsListening) {
			HttpListenerContext context;
			try { context = listener.GetContext(); } catch (Exception) { return; }
			try { Handle(context); } catch (Exception e) { Console.Error.WriteLine("upload: " + e.Message); }
			context.Response.Close();
		}
	}

	void Handle(HttpListenerContext context) {
		HttpListenerRequest request = context.Request;
		if (request.Url.AbsolutePath != "/upload") { context.Response.StatusCode = 404; return; }
		if (request.HttpMethod != "POST") { context.Response.StatusCode = 405; return; }
		byte[] body;
		using (var ms = new MemoryStream()) { request.InputStream.CopyTo(ms); body = ms.ToArray(); }
		byte[] image = Field(body, request.ContentType, "combine_img");
		string json;
		if (image == null || image.Length == 0) {
			json = Answer(1, "error", "no combine_img field");
		} else {
			string ext = image.Length > 3 && image[0] == 0x89 && image[1] == 'P' ? ".png" : image[0] == 0xFF && image[1] == 0xD8 ? ".jpg" : ".dat";
			string name = "combine-" + DateTime.UtcNow.ToString("yyyyMMdd-HHmmss") + "-" + Interlocked.Increment(ref count) + ext;
			try {
				Directory.CreateDirectory(folder);
				File.WriteAllBytes(Path.Combine(folder, name), image);
				Console.Error.WriteLine("upload: saved " + image.Length + " bytes as " + Path.Combine(folder, name));
				json = Answer(0, "datas", name);
			} catch (Exception e) {
				json = Answer(1, "error", "can't save: " + e.Message);
			}
		}
		byte[] answer = Encoding.UTF8.GetBytes(json);
		context.Response.ContentType = "application/json; charset=utf-8";
		context.Response.OutputStream.Write(answer, 0, answer.Length);
	}

	static string Answer(int resultCode, string key, string value) {
		return "{\"resultCode\":" + resultCode + ",\"" + key + "\":\"" + value.Replace("\\", "\\\\").Replace("\"", "\\\"") + "\"}";
	}

	/// <summary>The content of the named part of a multipart/form-data body, or null.</summary>
	static byte[] Field(byte[] body, string contentType, string name) {
		int b = contentType == null ? -1 : contentType.IndexOf("boundary=", StringComparison.OrdinalIgnoreCase);
		if (b < 0) return null;
		byte[] delimiter = Encoding.ASCII.GetBytes("--" + contentType.Substring(b + 9).Split(';')[0].Trim('"', ' '));
		byte[] blank = Encoding.ASCII.GetBytes("\r\n\r\n");
		for (int at = Find(body, delimiter, 0); at >= 0; ) {
			int next = Find(body, delimiter, at + delimiter.Length);
			int head = at + delimiter.Length, headEnd = Find(body, blank, head);
			if (next < 0 || headEnd < 0 || headEnd > next) return null;
			string headers = Encoding.UTF8.GetString(body, head, headEnd - head);
			if (headers.Contains("name=\"" + name + "\"")) {
				int start = headEnd + 4, end = next - 2;  // the part's data ends with CRLF before the next delimiter
				byte[] data = new byte[Math.Max(0, end - start)];
				Array.Copy(body, start, data, 0, data.Length);
				return data;
			}
			at = next;
		}
		return null;
	}

	static int Find(byte[] data, byte[] what, int from) {
		for (int i = from; i <= data.Length - what.Length; i++) {
			int j = 0;
			while (j < what.Length && data[i + j] == what[j]) j++;
			if (j == what.Length) return i;
		}
		return -1;
	}

	public void Dispose() { listener.Close(); }

	/// <summary>`dotnet run --project stubs/UploadServer -- [PORT] [FOLDER]` (default 8080, ./uploads); runs until killed.</summary>
	public static int Main(string[] args) {
		var server = new UploadServer(args.Length > 1 ? args[1] : "uploads", args.Length > 0 ? int.Parse(args[0]) : 8080);
		Console.WriteLine("listening on " + server.Url + ", saving into " + server.folder);
		Thread.Sleep(Timeout.Infinite);
		return 0;
	}
}
