/*
 * Serves HTTP on a free loopback port. The port is found by starting a TcpListener on port 0 and
 * stopping it, and then an HttpListener takes that prefix. A background thread handles one request
 * at a time: it records the path under a lock, reads the body, passes both to the reply function
 * and closes the response.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;

/// <summary>An HTTP server on 127.0.0.1 answering each request with what the handler makes of it (null: 404); it records the paths asked for.</summary>
public sealed class LocalHttp : IDisposable {
	readonly HttpListener listener = new HttpListener();
	public readonly List<string> Requests = new List<string>();
	public readonly string Url;

	public LocalHttp(Func<HttpListenerRequest, byte[], byte[]> reply) {
		var probe = new TcpListener(IPAddress.Loopback, 0);
		probe.Start();
		Url = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port + "/";
		probe.Stop();
		listener.Prefixes.Add(Url);
		listener.Start();
		new Thread(() => {
			while (listener.IsListening) {
				HttpListenerContext c;
				// Dispose closes the listener, so GetContext throws and the thread returns.
				try { c = listener.GetContext(); } catch { return; }
				lock (Requests) Requests.Add(c.Request.Url.AbsolutePath);
				var body = new MemoryStream();
				c.Request.InputStream.CopyTo(body);
				byte[] answer = reply(c.Request, body.ToArray());
				if (answer == null) c.Response.StatusCode = 404;
				else c.Response.OutputStream.Write(answer, 0, answer.Length);
				c.Response.Close();
			}
		}) { IsBackground = true }.Start();
	}

	public void Dispose() { listener.Close(); }
}
