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

/// <summary>Issue 10: library calls run against local peers: SocketClient, HttpUtils, BitUtils, LoadManager and the data classes.</summary>
public class LibraryTests {
	/// <summary>Listener and receiver of a SocketClient: notices and frames as they come, and the thread frames come on.</summary>
	class SocketPeer : SocketClient.OnSocketListener, SocketClient.OnSocketReceiver {
		public readonly BlockingCollection<string> Events = new BlockingCollection<string>();
		public readonly BlockingCollection<byte[]> Frames = new BlockingCollection<byte[]>();
		public Thread ReceiveThread;
		public void onSocketConnected(SocketClient c) { Events.Add("connected"); }
		public void onSocketDisconnected(SocketClient c) { Events.Add("disconnected"); }
		public void onSocketConnectFailed(SocketClient c, Exception e) { Events.Add("connectFailed"); }
		public void onSocketSendFailed(SocketClient c, Exception e, byte[] bytes) { Events.Add("sendFailed " + bytes.Length); }
		public void onSocketReceiveFailed(SocketClient c, Exception e) { Events.Add("receiveFailed"); }
		public void onSocketReceive(byte[] bytes) { ReceiveThread = Thread.CurrentThread; Frames.Add(bytes); }
		public string Next() { string e; Assert.True(Events.TryTake(out e, 5000), "no socket notice"); return e; }
		public byte[] NextFrame() { byte[] f; Assert.True(Frames.TryTake(out f, 5000), "no frame"); return f; }
	}

	static SocketClient Connect(TcpListener server, SocketPeer peer, out Socket accepted) {
		var client = new SocketClient("127.0.0.1", ((IPEndPoint)server.LocalEndpoint).Port, peer);
		client.RegisterListener(peer);
		client.Start();
		accepted = server.AcceptSocket();
		Assert.Equal("connected", peer.Next());
		return client;
	}

	/// <summary>Sends the bytes a few at a time, so the client must gather each frame from several reads.</summary>
	static void SendInPieces(Socket s, byte[] bytes) {
		for (int i = 0, n; i < bytes.Length; i += n) { n = Math.Min(i < 6 ? 1 : 3000, bytes.Length - i); s.Send(bytes, i, n, SocketFlags.None); Thread.Sleep(10); }
	}

	[Fact]
	public void SocketFramesReachReceiverWholeInEachLengthTypeAndOrder() {
		TestHost.Start();
		var server = new TcpListener(IPAddress.Loopback, 0);
		server.Start();
		try {
			foreach (int type in new[] { SocketClient.TYPE_INT16, SocketClient.TYPE_INT32 })
			foreach (bool reverse in new[] { true, false }) {
				var peer = new SocketPeer();
				var client = new SocketClient("127.0.0.1", ((IPEndPoint)server.LocalEndpoint).Port, peer);
				client.SetDataLengthType(type);
				client.Reverse = reverse;
				client.RegisterListener(peer);
				client.Start();
				Socket s = server.AcceptSocket();
				Assert.Equal("connected", peer.Next());
				byte[] small = Encoding.UTF8.GetBytes("hello " + type + reverse), big = Enumerable.Range(0, 10000).Select(i => (byte)i).ToArray();
				foreach (byte[] payload in new[] { small, big }) {
					byte[] len = type == SocketClient.TYPE_INT32 ? BitUtils.GetBytes(payload.Length, reverse) : BitUtils.GetBytes((short)payload.Length, reverse);
					SendInPieces(s, len.Concat(payload).ToArray());
				}
				Assert.Equal(small, peer.NextFrame());
				Assert.Equal(big, peer.NextFrame());
				client.Close();
				Assert.Equal("disconnected", peer.Next());
				s.Close();
			}
		} finally { server.Stop(); }
	}

	[Fact]
	public void SocketSendDeliversBytesToServer() {
		TestHost.Start();
		var server = new TcpListener(IPAddress.Loopback, 0);
		server.Start();
		try {
			var peer = new SocketPeer();
			Socket s;
			SocketClient client = Connect(server, peer, out s);
			client.Send(new byte[] { 0, 5, 1, 2, 3, 4, 5 });
			byte[] got = new byte[7];
			for (int n = 0; n < 7; ) n += s.Receive(got, n, 7 - n, SocketFlags.None);
			Assert.Equal(new byte[] { 0, 5, 1, 2, 3, 4, 5 }, got);
			client.Close();
			s.Close();
		} finally { server.Stop(); }
	}

	[Fact]
	public void SocketCloseEndsReceiveThreadAndStartConnectsAgain() {
		TestHost.Start();
		var server = new TcpListener(IPAddress.Loopback, 0);
		server.Start();
		try {
			var peer = new SocketPeer();
			Socket s;
			SocketClient client = Connect(server, peer, out s);
			s.Send(new byte[] { 0, 1, 42 });
			Assert.Equal(new byte[] { 42 }, peer.NextFrame());
			Thread first = peer.ReceiveThread;
			client.Close();
			Assert.Equal("disconnected", peer.Next());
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
		} finally { server.Stop(); }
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
			Assert.Equal("receiveFailed", peer.Next());
			Assert.Equal("disconnected", peer.Next());
			s.ReceiveTimeout = 5000;
			Assert.Equal(0, s.Receive(new byte[1]));
			Assert.False(client.IsConnected());
		} finally { server.Stop(); }

		// Nothing listens on the port any more.
		var refused = new SocketClient("127.0.0.1", port, peer);
		refused.RegisterListener(peer);
		refused.Start();
		Assert.Equal("connectFailed", peer.Next());
		Assert.False(refused.IsConnected());
	}
}
