/*
 * Exercises the library layer against peers in the same process. A TcpListener on the loopback
 * address plays the server for SocketClient, LocalHttp answers HttpUtils, and LoadManager
 * coroutines run on the engine that TestHost.Start sets up. The socket tests share one pattern:
 * WithServer supplies the listener, Connect builds and starts a client and waits for its first
 * notice, and SocketPeer turns the client's callbacks into blocking queues that the test drains in
 * order. The remaining tests are direct calls on BitUtils and the JSON data classes, plus checks
 * on the log text that ToLogString writes.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using UnityEngine;
using Xunit;

/// <summary>Library calls run against local peers: SocketClient, HttpUtils, BitUtils, LoadManager and the data classes.</summary>
public class LibraryTests {
	/// <summary>Listener and receiver of a SocketClient: notices and frames as they come, and the thread frames come on.</summary>
	class SocketPeer : SocketClient.OnSocketListener, SocketClient.OnSocketReceiver {
		/// <summary>
		/// Notices are queued as text, with the byte count for a failed send, so a test can compare
		/// them as strings; BlockingCollection lets the client's threads add while the test thread
		/// waits.
		/// </summary>
		public readonly BlockingCollection<string> Events = new BlockingCollection<string>();
		public readonly BlockingCollection<byte[]> Frames = new BlockingCollection<byte[]>();
		public Thread ReceiveThread;
		public void onSocketConnected(SocketClient c) { Events.Add("connected"); }
		public void onSocketDisconnected(SocketClient c) { Events.Add("disconnected"); }
		public void onSocketConnectFailed(SocketClient c, Exception e) { Events.Add("connectFailed"); }
		public void onSocketSendFailed(SocketClient c, Exception e, byte[] bytes) { Events.Add("sendFailed " + bytes.Length); }
		public void onSocketReceiveFailed(SocketClient c, Exception e) { Events.Add("receiveFailed"); }
		public void onSocketReceive(byte[] bytes) { ReceiveThread = Thread.CurrentThread; Frames.Add(bytes); }
		/// <summary>
		/// Waits at most five seconds, so a missing notice fails the test instead of hanging it;
		/// each call removes the notice it returns.
		/// </summary>
		public string Next() { string e; Assert.True(Events.TryTake(out e, 5000), "no socket notice"); return e; }
		/// <summary>The next two notices in name order: each is queued to the thread pool on its own, so two queued together may come either way round.</summary>
		public string NextTwo() { return string.Join(" ", new[] { Next(), Next() }.OrderBy(e => e)); }
		public byte[] NextFrame() { byte[] f; Assert.True(Frames.TryTake(out f, 5000), "no frame"); return f; }
	}

	/// <summary>
	/// The peer serves both as receiver (constructor argument) and as listener (RegisterListener).
	/// AcceptSocket blocks until Start has connected, and the "connected" notice is consumed here,
	/// so a caller's first Next sees what follows it.
	/// </summary>
	static SocketClient Connect(TcpListener server, SocketPeer peer, out Socket accepted, int lengthType = SocketClient.TYPE_INT16, bool reverse = true) {
		var client = new SocketClient("127.0.0.1", ((IPEndPoint)server.LocalEndpoint).Port, peer);
		client.SetDataLengthType(lengthType);
		client.Reverse = reverse;
		client.RegisterListener(peer);
		client.Start();
		accepted = server.AcceptSocket();
		Assert.Equal("connected", peer.Next());
		return client;
	}

	/// <summary>Runs the body against a fresh engine and a TCP server on 127.0.0.1, stopped afterwards.</summary>
	static void WithServer(Action<TcpListener> body) {
		TestHost.Start();
		var server = new TcpListener(IPAddress.Loopback, 0);
		server.Start();
		try { body(server); } finally { server.Stop(); }
	}

	/// <summary>Sends the bytes a few at a time, so the client must gather each frame from several reads.</summary>
	static void SendInPieces(Socket s, byte[] bytes) {
		// The first six bytes go one at a time, so a two- or four-byte length header is split over
		// reads, then chunks of up to 3000 follow. For 10000 bytes behind a four-byte header, the
		// 10004 bytes go as six single bytes, then 3000, 3000, 3000 and 998.
		for (int i = 0, n; i < bytes.Length; i += n) { n = Math.Min(i < 6 ? 1 : 3000, bytes.Length - i); s.Send(bytes, i, n, SocketFlags.None); Thread.Sleep(10); }
	}

	[Fact]
	public void SocketFramesReachReceiverWholeInEachLengthTypeAndOrder() {
		WithServer(server => {
			foreach (int type in new[] { SocketClient.TYPE_INT16, SocketClient.TYPE_INT32 })
			foreach (bool reverse in new[] { true, false }) {
				var peer = new SocketPeer();
				Socket s;
				SocketClient client = Connect(server, peer, out s, type, reverse);
				// At 10000 bytes the large payload still fits a two-byte signed length, and its
				// bytes count up and wrap at 256, so a piece put in the wrong place would change
				// the content.
				byte[] small = Encoding.UTF8.GetBytes("hello " + type + reverse), big = Enumerable.Range(0, 10000).Select(i => (byte)i).ToArray();
				foreach (byte[] payload in new[] { small, big }) {
					// The header is built with the same BitUtils call and order flag as the client
					// uses, and both frames are sent before either is checked, so the client must
					// split them apart.
					byte[] len = type == SocketClient.TYPE_INT32 ? BitUtils.GetBytes(payload.Length, reverse) : BitUtils.GetBytes((short)payload.Length, reverse);
					SendInPieces(s, len.Concat(payload).ToArray());
				}
				Assert.Equal(small, peer.NextFrame());
				Assert.Equal(big, peer.NextFrame());
				client.Close();
				Assert.Equal("disconnected", peer.Next());
				s.Close();
			}
		});
	}

	[Fact]
	public void SocketSendDeliversBytesToServer() {
		WithServer(server => {
			var peer = new SocketPeer();
			Socket s;
			SocketClient client = Connect(server, peer, out s);
			// Send writes the bytes exactly as given: the server reads back the same seven bytes,
			// so the client adds no header of its own.
			client.Send(new byte[] { 0, 5, 1, 2, 3, 4, 5 });
			byte[] got = new byte[7];
			// Receive may return fewer bytes than asked, so the loop reads into the rest of the
			// buffer until all seven have come.
			for (int n = 0; n < 7; ) n += s.Receive(got, n, 7 - n, SocketFlags.None);
			Assert.Equal(new byte[] { 0, 5, 1, 2, 3, 4, 5 }, got);
			client.Close();
			s.Close();
		});
	}

	[Fact]
	public void SocketCloseEndsReceiveThreadAndStartConnectsAgain() {
		WithServer(server => {
			var peer = new SocketPeer();
			Socket s;
			SocketClient client = Connect(server, peer, out s);
			// A two-byte length of 1 followed by the byte 42; with Reverse on, a little-endian
			// machine reads the length high byte first.
			s.Send(new byte[] { 0, 1, 42 });
			Assert.Equal(new byte[] { 42 }, peer.NextFrame());
			Thread first = peer.ReceiveThread;
			client.Close();
			Assert.Equal("disconnected", peer.Next());
			// Join confirms the receive thread has ended, and a Receive of 0 bytes on the server
			// side shows that the client shut the connection.
			Assert.True(first.Join(5000), "receive thread still running after Close");
			Assert.Equal(0, s.Receive(new byte[1]));
			client.Start();
			Socket again = server.AcceptSocket();
			Assert.Equal("connected", peer.Next());
			again.Send(new byte[] { 0, 2, 7, 8 });
			Assert.Equal(new byte[] { 7, 8 }, peer.NextFrame());
			Assert.NotSame(first, peer.ReceiveThread);
			Assert.True(client.IsConnected());
			client.Close();
			Assert.Equal("disconnected", peer.Next());
			Assert.False(peer.Events.TryTake(out _, 300));
			Assert.Empty(Engine.Errors);
		});
	}

	[Fact]
	public void SocketFailuresAreReported() {
		TestHost.Start();
		var peer = new SocketPeer();
		var server = new TcpListener(IPAddress.Loopback, 0);
		server.Start();
		int port = ((IPEndPoint)server.LocalEndpoint).Port;
		try {
			// Send before Start
			var idle = new SocketClient("127.0.0.1", port, peer);
			idle.RegisterListener(peer);
			idle.Send(new byte[3]);
			Assert.Equal("sendFailed 3", peer.Next());

			// A negative length (reversed 2 bytes 0xFFFE) fails the receive and closes the connection.
			Socket s;
			SocketClient client = Connect(server, peer, out s);
			s.Send(new byte[] { 0xFF, 0xFE, 1 });
			// The bad length raises two notices, one for the failed read and one for the closed
			// connection.
			Assert.Equal("disconnected receiveFailed", peer.NextTwo());
			// The timeout keeps the test from hanging if the socket stays open; a 0-byte Receive
			// means the client closed it.
			s.ReceiveTimeout = 5000;
			Assert.Equal(0, s.Receive(new byte[1]));
			Assert.False(client.IsConnected());

			// The server hanging up ends the receive loop the same way.
			client = Connect(server, peer, out s);
			s.Close();
			Assert.Equal("disconnected receiveFailed", peer.NextTwo());
		} finally { server.Stop(); }

		// Nothing listens on the port any more.
		var refused = new SocketClient("127.0.0.1", port, peer);
		refused.RegisterListener(peer);
		refused.Start();
		// A refused connect is reported as connectFailed and also as disconnected; sorted by name,
		// connectFailed comes first.
		Assert.Equal("connectFailed disconnected", peer.NextTwo());
		Assert.False(refused.IsConnected());
	}

	/// <summary>Echoes the request as text in the charset the X-Charset header names.</summary>
	static byte[] Echo(HttpListenerRequest r, byte[] body) {
		// With no X-Charset header the reply is UTF-8. The fixed non-ASCII text at the end matches
		// only if the client decodes in the same charset the server encoded in.
		Encoding enc = Encoding.GetEncoding(r.Headers["X-Charset"] ?? "utf-8");
		return enc.GetBytes(r.HttpMethod + " " + r.RawUrl + " " + r.ContentType + " [" + enc.GetString(body) + "] 试穿");
	}

	[Fact]
	public void HttpGetSendsParametersAndHeadersAndReadsUtf8AndGb2312() {
		TestHost.Start();
		var pairs = new Dictionary<string, string> { { "id", "7" }, { "name", "ring" } };
		// MakeHttpGetUrl appends key=value pairs joined by & to a base that already ends in "?",
		// and returns the base unchanged when there are no pairs.
		Assert.Equal("http://h/a?id=7&name=ring", HttpUtils.MakeHttpGetUrl("http://h/a?", pairs));
		Assert.Equal("http://h/a", HttpUtils.MakeHttpGetUrl("http://h/a", new Dictionary<string, string>()));
		using (var server = new LocalHttp(Echo)) {
			foreach (string cs in new[] { "utf-8", "GB2312" }) {
				// The base is passed without "?", yet the server sees /get?id=7&name=ring; the
				// double space in the expected text is the empty content type of a GET.
				string text = HttpUtils.ReadHttpGetToText(server.Url + "get", new Dictionary<string, string> { { "X-Charset", cs } }, pairs, cs);
				Assert.Equal("GET /get?id=7&name=ring  [] 试穿", text);
			}
		}
	}

	[Fact]
	public void HttpPostSendsFormInItsCharsetAndRawBytes() {
		TestHost.Start();
		var form = new Dictionary<string, string> { { "a", "1" }, { "b", "衣服" } };
		Assert.Equal("a=1&b=衣服", HttpUtils.MakeKeyValuePairsToText(form));
		// The /raw path echoes the body followed by the content type in ASCII, so one comparison
		// checks both; every other path uses Echo.
		using (var server = new LocalHttp((r, body) => r.RawUrl == "/raw" ? body.Concat(Encoding.ASCII.GetBytes(r.ContentType)).ToArray() : Echo(r, body))) {
			foreach (string cs in new[] { "utf-8", "gb2312" }) {
				string text = HttpUtils.ReadHttpPostToText(server.Url + "form", new Dictionary<string, string> { { "X-Charset", cs } }, form, cs);
				// The content type names the charset given to ReadHttpPostToText, and the echoed
				// body decoded in that charset matches the form, so the body was encoded in it
				// too.
				Assert.Equal("POST /form application/x-www-form-urlencoded;charset=" + cs + " [a=1&b=衣服] 试穿", text);
			}
			using (HttpWebResponse response = HttpUtils.DoHttpPost(server.Url + "raw", null, new byte[] { 1, 2, 3 }, HttpUtils.STREAM, null))
				Assert.Equal(new byte[] { 1, 2, 3 }.Concat(Encoding.ASCII.GetBytes(HttpUtils.STREAM)), HttpUtils.ReadHttpResponseToBytes(response));
		}
	}

	[Fact]
	public void BitUtilsRoundTripsInBothOrders() {
		foreach (bool r in new[] { false, true }) {
			Assert.True(BitUtils.ToBoolean(BitUtils.GetBytes(true, r), 0));
			Assert.Equal('试', BitUtils.ToChar(BitUtils.GetBytes('试', r), 0, r));
			Assert.Equal((short)-12345, BitUtils.ToInt16(BitUtils.GetBytes((short)-12345, r), 0, r));
			Assert.Equal(-123456789, BitUtils.ToInt32(BitUtils.GetBytes(-123456789, r), 0, r));
			Assert.Equal(-1234567890123L, BitUtils.ToInt64(BitUtils.GetBytes(-1234567890123L, r), 0, r));
			Assert.Equal((ushort)65000, BitUtils.ToUInt16(BitUtils.GetBytes((ushort)65000, r), 0, r));
			Assert.Equal(4000000000u, BitUtils.ToUInt32(BitUtils.GetBytes(4000000000u, r), 0, r));
			Assert.Equal(18000000000000000000ul, BitUtils.ToUInt64(BitUtils.GetBytes(18000000000000000000ul, r), 0, r));
			Assert.Equal(1.25f, BitUtils.ToFloat(BitUtils.GetBytes(1.25f, r), 0, r));
			Assert.Equal(-2.5e100, BitUtils.ToDouble(BitUtils.GetBytes(-2.5e100, r), 0, r));
			byte[] at2 = new byte[] { 9, 9 }.Concat(BitUtils.GetBytes(258, r)).ToArray();
			Assert.Equal(258, BitUtils.ToInt32(at2, 2, r));
		}
		// Passing BitConverter.IsLittleEndian as the flag gives big-endian bytes on any machine:
		// 258 is 0x00000102, so the bytes are 0, 0, 1, 2.
		Assert.Equal(new byte[] { 0, 0, 1, 2 }, BitUtils.GetBytes(258, BitConverter.IsLittleEndian));
	}

	/// <summary>Records a LoadManager listener's calls, with what the WWW held when it finished.</summary>
	class LoadLog : LoadManager.IWWWLoadListener {
		public readonly List<string> Calls = new List<string>();
		public WWW Final;
		public void onWWWLoadStart(string tag, string url) { Calls.Add("Start"); }
		public void onWWWLoadStarted(string tag, string url, WWW www) { Calls.Add("Started"); }
		public void onWWWLoadProgress(string tag, string url, float progress) { Calls.Add("Progress"); }
		public void onWWWLoadFinished(string tag, string url, WWW www) { Final = www; Calls.Add("Finished " + (www.assetBundle != null ? www.assetBundle.name : www.text)); }
		public void onWWWLoadError(string tag, string url, WWW www) { Final = www; Calls.Add("Error"); }
		/// <summary>The calls with runs of Progress folded into one "Progress*".</summary>
		public string Sequence() {
			// A Progress is kept only when it comes first or follows another kind of call, so
			// Start Started Progress Progress Finished x becomes Start Started Progress* Finished
			// x.
			return string.Join(" ", Calls.Where((c, i) => c != "Progress" || i == 0 || Calls[i - 1] != "Progress").Select(c => c == "Progress" ? "Progress*" : c));
		}
	}

	static LoadLog Load(Func<LoadManager.IWWWLoadListener, System.Collections.IEnumerator> load) {
		var log = new LoadLog();
		PlatformMessageHandler.instance.StartCoroutine(load(log));
		TestHost.WaitFor(() => log.Final != null);
		// Two more frames let any call made after Finished or Error reach the log before the
		// sequence is compared.
		TestHost.Frames(2);
		return log;
	}

	[Fact]
	public void DoWWWLoadReportsStartStartedProgressThenFinishedOrError() {
		TestHost.Start();
		string file = Path.Combine(Directory.CreateTempSubdirectory().FullName, "a.txt");
		File.WriteAllText(file, "file text");
		// The 100 ms delay keeps the HTTP load running over several frames, so Progress must
		// appear; a file load may finish before any Progress, so the patterns below make that
		// group optional.
		using (var server = new LocalHttp((r, body) => { Thread.Sleep(100); return Encoding.UTF8.GetBytes("http text"); })) {
			LoadLog http = Load(l => LoadManager.DoWWWLoad("t", server.Url + "x", null, l));
			Assert.Equal("Start Started Progress* Finished http text", http.Sequence());
			Assert.Empty(http.Final.bytes);
		}
		Assert.Matches("^Start Started (Progress\\* )?Finished file text$", Load(l => LoadManager.DoWWWLoad("t", "file://" + file, null, l)).Sequence());
		Assert.Matches("^Start Started (Progress\\* )?Error$", Load(l => LoadManager.DoWWWLoad("t", "file://" + file + ".missing", null, l)).Sequence());
	}

	[Fact]
	public void DoWWWLoadFromCacheOrDownloadReportsTheSameSequence() {
		TestHost.Start();
		string file = Path.Combine(Directory.CreateTempSubdirectory().FullName, "lib-ring.unity3d");
		// The bundle file is a text line naming an object and its component, the same form that
		// ModelTests uses for its bundles.
		File.WriteAllText(file, "ring BoxCollider\n");
		using (var server = new LocalHttp((r, body) => { Thread.Sleep(100); return Encoding.UTF8.GetBytes("shoe\n"); })) {
			LoadLog http = Load(l => LoadManager.DoWWWLoadFromCacheOrDownload("t", server.Url + "shoe.unity3d", 1, l));
			Assert.Equal("Start Started Progress* Finished shoe", http.Sequence());
		}
		// The finished bundle is named lib-ring after its file, although the object listed inside
		// it is named ring.
		Assert.Matches("^Start Started (Progress\\* )?Finished lib-ring$", Load(l => LoadManager.DoWWWLoadFromCacheOrDownload("t", "file://" + file, 1, l)).Sequence());
		Assert.Matches("^Start Started (Progress\\* )?Error$", Load(l => LoadManager.DoWWWLoadFromCacheOrDownload("t", "file://" + file + ".missing", 1, l)).Sequence());
	}

	[Fact]
	public void DataClassesRoundTripThroughJson() {
		var image = new ImageInfo { url = "file:///p.jpg", width = 640, height = 480, size = 9, filemtime = 12, path = "/p.jpg", tag = "PERSON_IMAGE", needReadRecord = 1, xPosition = 1.5, yPosition = -2, localScale = 0.5, childXScale = 2, childYScale = 3 };
		ImageInfo image2 = ImageInfo.FromJson(ImageInfo.ToJson(image));
		Assert.Equal(ImageInfo.ToJson(image), ImageInfo.ToJson(image2));
		Assert.Equal((1, 1.5, 0.5, 3.0), (image2.needReadRecord, image2.xPosition, image2.localScale, image2.childYScale));
		Assert.Equal((1.0, 1.0), (ImageInfo.FromJson("{\"url\":\"u\"}").localScale, ImageInfo.FromJson("{}").childXScale));

		var model = new ModelInfo { url = "http://m", id = "r1", type = 4, typeName = "ring", textureUrl = new[] { "t0", "t1" }, textureFilemtime = new[] { 3, 4 }, useAnimation = true, needReadRecord = 1, layer = 2 };
		// makeAttributesArray(2) gives each attribute array two zero entries; setting one entry
		// shows the arrays survive the round trip.
		model.makeAttributesArray(2);
		model.xPosition[1] = 0.25;
		string modelJson = ModelInfo.ToJson(model);
		ModelInfo model2 = ModelInfo.FromJson(modelJson);
		Assert.Equal(modelJson, ModelInfo.ToJson(model2));
		ModelInfo[] models = ModelInfo.ArrayFromJson("[" + modelJson + ",{\"id\":\"r2\",\"type\":1}]");
		Assert.Equal(new[] { "r1", "r2" }, models.Select(m => m.id));
		Assert.Equal(new[] { 0, 0.25 }, models[0].xPosition);

		RectBounds bounds = RectBounds.FromJson(RectBounds.ToJson(new RectBounds { centerX = 10.5, centerY = 20, width = 30, height = 40.25 }));
		Assert.Equal((10.5, 20.0, 30.0, 40.25), (bounds.centerX, bounds.centerY, bounds.width, bounds.height));

		UploadResponse ok = UploadResponse.FromJson("{\"code\":200,\"resultCode\":0,\"datas\":\"http://img\"}");
		Assert.Equal((200, 0, "http://img", (string)null), (ok.code, ok.resultCode, ok.datas, ok.error));
		UploadResponse bad = UploadResponse.FromJson("{\"code\":500,\"error\":\"full\"}");
		// A missing resultCode reads as -1, and a missing error reads as null, as the ok case
		// shows.
		Assert.Equal((-1, "full"), (bad.resultCode, bad.error));
		Assert.Equal(bad.code, UploadResponse.FromJson(LitJson.JsonMapper.ToJson(bad)).code);
	}

	[Fact]
	public void TryonAndActDataReadTopImageAsLimbsAndSkipUnknownKeys() {
		// Unknown keys come before the known ones, and one of them holds an object, so the reader
		// must skip a whole nested value and carry on.
		TryonData tryon = TryonData.FromJson("{\"recordId\":5,\"extra\":{\"x\":1},\"BACKGROUND_IMAGE\":{\"url\":\"bg\"},\"PERSON_IMAGE\":{\"url\":\"person\"},\"TOP_IMAGE\":{\"url\":\"top\",\"width\":3},\"HAIR_IMAGE\":{\"url\":\"hair\"},"
			+ "\"modelList\":[{\"id\":\"a\",\"type\":2},{\"id\":\"b\",\"type\":5},{\"id\":\"c\",\"type\":5}],\"commonClothesModel\":{\"id\":\"common\"}}");
		Assert.Equal(("bg", "person", "top", 3, "hair", "common"), (tryon.BACKGROUND_IMAGE.url, tryon.PERSON_IMAGE.url, tryon.LIMBS_IMAGE.url, tryon.LIMBS_IMAGE.width, tryon.HAIR_IMAGE.url, tryon.commonClothesModel.id));
		// FindModelWithType returns the first match in modelList order, b rather than c, and null
		// when nothing matches or the list was never set.
		Assert.Equal("b", tryon.FindModelWithType(5).id);
		Assert.Null(tryon.FindModelWithType(9));
		Assert.Null(new TryonData().FindModelWithType(5));

		ActData act = ActData.FromJson("{\"actId\":\"x\",\"LIMBS_IMAGE\":{\"url\":\"limbs\"},\"other\":[1,2],\"modelInfo\":{\"id\":\"m\",\"type\":3},\"PERSON_IMAGE\":{\"url\":\"p\"}}");
		Assert.Equal(("limbs", "m", 3, "p"), (act.LIMBS_IMAGE.url, act.modelInfo.id, act.modelInfo.type, act.PERSON_IMAGE.url));
		// Besides its own LIMBS_IMAGE key, ActData also reads a TOP_IMAGE key into LIMBS_IMAGE.
		Assert.Equal("top", ActData.FromJson("{\"TOP_IMAGE\":{\"url\":\"top\"}}").LIMBS_IMAGE.url);
	}

	[Fact]
	public void ModelInfoAttributesAndTextures() {
		var model = new ModelInfo { textureUrl = new[] { "a", "b", "c" } };
		var tex = new Texture2D(2, 2);
		// EnsureTexture2D sizes texture2DArray to the three texture URLs and fills only the given
		// slot; index 3 is past the end and throws.
		model.EnsureTexture2D(2, tex);
		Assert.Equal(new Texture2D[] { null, null, tex }, model.texture2DArray);
		Assert.Throws<IndexOutOfRangeException>(() => model.EnsureTexture2D(3, tex));

		var source = new ModelInfo { needReadRecord = 1 };
		source.makeAttributesArray(3);
		Assert.All(new[] { source.xPosition, source.yPosition, source.scaleSliderValue, source.rotateXSliderValue, source.rotateYSliderValue, source.rotateZSliderValue }, a => Assert.Equal(new double[3], a));
		source.rotateZSliderValue[1] = 45;
		model.CopyAttributes(source);
		Assert.Equal((1, 45.0), (model.needReadRecord, model.rotateZSliderValue[1]));
	}

	[Fact]
	public void ToLogStringNestsDataAndArraysAndLayersSortByLayer() {
		var data = new TryonData { recordId = 3, PERSON_IMAGE = new ImageInfo { url = "p" }, modelList = new[] { new ModelInfo { id = "m", textureUrl = new[] { "t", "u" } } } };
		// One field per line, indented two spaces per level; a null field prints only its name and
		// colon, and a nested object starts on its field's line.
		string[] lines = data.ToLogString().Split('\n');
		Assert.Equal("TryonData:{", lines[0]);
		Assert.Equal("  recordId:3", lines[1]);
		Assert.Equal("  BACKGROUND_IMAGE:", lines[2]);
		Assert.Equal("  PERSON_IMAGE:ImageInfo:{", lines[3]);
		Assert.Equal("    url:p", lines[4]);
		int list = Array.IndexOf(lines, "  modelList:[");
		Assert.Equal(new[] { "    ModelInfo:{", "      url:" }, lines.Skip(list + 1).Take(2));
		int tex = Array.IndexOf(lines, "      textureUrl:[");
		Assert.Equal(new[] { "        t,", "        u,", "      ]" }, lines.Skip(tex + 1).Take(3));
		// The text ends with a newline, so the last split element is empty and the closing brace
		// is second from the end.
		Assert.Equal("}", lines[lines.Length - 2]);
		LogUtil.isPrintLog = false;
		// isPrintLog is static, so finally restores it even when the assert fails; otherwise later
		// tests would log nothing.
		try { Assert.Equal("", data.ToLogString()); } finally { LogUtil.isPrintLog = true; }
		// A field referring back to its object is named, not entered again; a two-dimensional array lists every element.
		var task = new BaseController.LoadTask();
		task.data = task;
		Assert.Contains("  data:LoadTask:{\n  }\n", task.ToLogString());
		task.data = new[,] { { 1, 2 }, { 3, 4 } };
		Assert.Contains("  data:[\n    1,\n    2,\n    3,\n    4,\n  ]\n", task.ToLogString());

		var layers = new[] { 3, 1, 2, 1 }.Select(l => new LayerInfo { model = new ModelInfo { layer = l, id = "" + l } }).ToList();
		// Sort uses LayerInfo's ordering by model.layer; List.Sort is not stable, so only the
		// layer values are compared, not which of the two 1s comes first.
		layers.Sort();
		Assert.Equal(new[] { 1, 1, 2, 3 }, layers.Select(l => l.model.layer));
	}
}
