/*
 * TCP client that connects to one host and port, reads length-prefixed packets on a dedicated
 * thread and hands each body to a single receiver. Start connects and blocks for up to 10 seconds;
 * the connect callback then notifies listeners and starts the receive thread. Connect, disconnect
 * and failure events are queued to thread-pool threads, which call listeners while the listener
 * list is locked. Close shuts the socket, detaches the receive thread and clears the started flag,
 * so Start can be called again.
 */
using System;
using System.IO;
using System.Net.Sockets;
using System.Threading;
using System.Collections;
using UnityEngine;

public sealed class SocketClient
{
	//保存发送的数据包的数据类型
	public const int TYPE_INT16 = 0;
	/// <summary>
	/// The setter and the receive thread treat any type other than TYPE_INT32 as TYPE_INT16.
	/// </summary>
	public const int TYPE_INT32 = 1;

	//发送任务状态
	private enum SocketState
	{
		Connected, Disconnected,
		ConnectFailed, SendFailed, ReceiveFailed,
	}

	//发送任务消息结构体
	private struct SocketNotifyTaskInfo
	{
		public SocketState state;
		public Exception exception;
		public byte[] bytes;

		/// <summary>
		/// Carries one event to a pool thread; exception and bytes stay null for events that have
		/// none.
		/// </summary>
		public SocketNotifyTaskInfo(SocketState state, Exception ex, byte[] bytes)
		{
			this.state = state;
			this.exception = ex;
			this.bytes = bytes;
		}
	}

	/// <summary>
	/// Methods may be called from thread-pool threads rather than Unity's main thread.
	/// </summary>
	public interface OnSocketListener
	{
		void onSocketConnected(SocketClient socketClient);
		void onSocketDisconnected(SocketClient socketClient);
		void onSocketConnectFailed(SocketClient socketClient, Exception e);
		void onSocketSendFailed(SocketClient socketClient, Exception e, byte[] bytes);
		void onSocketReceiveFailed(SocketClient socketClient, Exception e);
	}


	/// <summary>
	/// Called on the receive thread with one complete packet body, never an empty one; an exception
	/// it throws is logged and receiving goes on.
	/// </summary>
	public interface OnSocketReceiver
	{
		void onSocketReceive(byte[] bytes);
	}


	//服务器host和port
	private string mHost;
	private int mPort;


	//是否反转数据字节
	public bool Reverse = true;

	//数据接收器
	private SocketClient.OnSocketReceiver mRecevier;

	//监听器列表
	private ArrayList mListeners = new ArrayList();
	//数据包类型
	private int mDataLengthType;
	//是否已经启动
	private bool mIsStarted;
	//套接字
	private Socket mSocket;
	//接收线程
	private Thread mReceivceThread;

	public SocketClient() { }

	/// <summary>
	/// Does not connect; Start must be called afterwards.
	/// </summary>
	public SocketClient(string host, int port, SocketClient.OnSocketReceiver receiver)
	{
		SetAddress(host, port);
		SetReveiver(receiver);
	}

	public override string ToString()
	{
		if (mSocket != null)
		{
			return "SocketClient: " + mHost + "/" + mPort + " Connected=" + mSocket.Connected;
		}
		else
		{
			return "SocketClient: " + mHost + "/" + mPort + " unconnected.";
		}
	}


	//设置主机和端口
	public void SetAddress(string host, int port)
	{
		this.mHost = host;
		this.mPort = port;
	}

	//设置数据接收器
	public void SetReveiver(SocketClient.OnSocketReceiver receiver)
	{
		this.mRecevier = receiver;
	}


	//获取主机和端口
	public string getHost()
	{
		return mHost;
	}

	public int getPort()
	{
		return mPort;
	}

	//判断是否已经连上服务器
	public bool IsConnected()
	{
		// Gives false before Start and after Close, when mSocket is null.
		if (mSocket != null)
		{
			return mSocket.Connected;
		}
		return false;
	}

	//设置发送数据包类型,二字节还是四字节
	public void SetDataLengthType(int type)
	{
		// The length header's size is fixed when the receive thread starts, so the type must be
		// set before Start.
		switch (type)
		{
			case TYPE_INT32:
				mDataLengthType = type;
				break;
			default:
				mDataLengthType = TYPE_INT16;
				break;
		}
	}


	//注册监听器
	public void RegisterListener(SocketClient.OnSocketListener listener)
	{
		// Duplicates are ignored; a listener added while connected gets onSocketConnected at once,
		// on the caller's thread and under the list lock.
		if (listener == null)
		{
			return;
		}

		lock (mListeners)
		{
			if (!mListeners.Contains(listener))
			{
				mListeners.Add(listener);
				if ((mSocket != null) && mSocket.Connected)
				{
					listener.onSocketConnected(this);
				}
			}
		}
	}

	//注销监听者
	public void UnregisterListener(SocketClient.OnSocketListener listener)
	{
		if (listener == null)
		{
			return;
		}

		lock (mListeners)
		{
			mListeners.Remove(listener);
		}
	}
	//清除所有监听者
	public void ClearListeners()
	{
		lock (mListeners)
		{
			mListeners.Clear();
		}
	}

	//开启线程来通知
	private void notifySocketConnectedAsync()
	{
		// Each notification is a separate pool work item, so listeners may see events in a
		// different order from the one they were raised in.
		ThreadPool.QueueUserWorkItem(new WaitCallback(notifySocketThreadProc), new SocketNotifyTaskInfo(SocketState.Connected, null, null));
	}

	private void notifySocketDisconnectedAsync()
	{
		ThreadPool.QueueUserWorkItem(new WaitCallback(notifySocketThreadProc), new SocketNotifyTaskInfo(SocketState.Disconnected, null, null));
	}

	private void notifySocketConnectFailedAsync(Exception e)
	{
		ThreadPool.QueueUserWorkItem(new WaitCallback(notifySocketThreadProc), new SocketNotifyTaskInfo(SocketState.ConnectFailed, e, null));
	}

	private void notifySocketSendFailedAsync(Exception e, byte[] bytes)
	{
		ThreadPool.QueueUserWorkItem(new WaitCallback(notifySocketThreadProc), new SocketNotifyTaskInfo(SocketState.SendFailed, e, bytes));
	}

	private void notifySocketReceiveFailedAsync(Exception e)
	{
		ThreadPool.QueueUserWorkItem(new WaitCallback(notifySocketThreadProc), new SocketNotifyTaskInfo(SocketState.ReceiveFailed, e, null));
	}

	//在线程里去调用监听器（解决线程阻塞问题）
	private void notifySocketThreadProc(object state)
	{
		// The struct arrives boxed and is unboxed here; the list stays locked for the whole loop,
		// so a listener that blocks also holds up registration and other notifications.
		SocketNotifyTaskInfo taskInfo = (SocketNotifyTaskInfo)state;
		lock (mListeners)
		{
			foreach (SocketClient.OnSocketListener listener in mListeners)
			{
				if (listener != null)
				{
					switch (taskInfo.state)
					{
						case SocketState.Connected:
							listener.onSocketConnected(this);
							break;
						case SocketState.Disconnected:
							listener.onSocketDisconnected(this);
							break;
						case SocketState.ConnectFailed:
							listener.onSocketConnectFailed(this, taskInfo.exception);
							break;
						case SocketState.SendFailed:
							listener.onSocketSendFailed(this, taskInfo.exception, taskInfo.bytes);
							break;
						case SocketState.ReceiveFailed:
							listener.onSocketReceiveFailed(this, taskInfo.exception);
							break;
					}
				}
			}
		}

	}

	//开始去连接
	public void Start()
	{
		// A call while already started is ignored.
		if (mIsStarted)
		{
			return;
		}
		lock (this)
		{
			mIsStarted = true;
		}

		try
		{
			mSocket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
			// mSocket is passed as the async state, which connectCallback logs.
			IAsyncResult result = mSocket.BeginConnect(mHost, mPort, new AsyncCallback(connectCallback), mSocket);
			Debug.Log("start conecting: " + mHost + "/" + mPort);
			//异步方式连接，最多等待10秒
			bool success = result.AsyncWaitHandle.WaitOne(10000, true);
			// False means the connect has not finished within 10000 ms; the caller of Start is
			// blocked during that wait, and on timeout the failure is reported and the socket
			// closed.
			if (!success)
			{
				Debug.Log("socket connect time out.");
				notifySocketConnectFailedAsync(new TimeoutException("socket connect time out."));
				Close();
			}
		}
		catch (Exception e)
		{
			Debug.LogError("Start connect error: " + e.ToString());
			notifySocketConnectFailedAsync(e);
			Close();
		}
	}

	//连接回调
	private void connectCallback(IAsyncResult result)
	{
		// Runs when the connect completes either way; EndConnect throws if it failed, so failure
		// is reported here, and on success listeners are notified before the receive thread
		// starts.
		Debug.Log("connectCallback: " + result.AsyncState);

		try
		{
			// mSocket is null if Close has already run, for example after a timeout, and then
			// nothing happens.
			if (mSocket != null)
			{
				Debug.Log("socket connect result: " + mSocket.Connected);

				mSocket.EndConnect(result);

				notifySocketConnectedAsync();

				startRecevieThread();
			}
		}
		catch (Exception e)
		{
			Debug.LogError("Start connect error: " + e.ToString());
			notifySocketConnectFailedAsync(e);
			Close();
		}
	}

	//关闭socket连接
	public void Close()
	{
		// Start, the callbacks and the receive thread all call Close, so the teardown runs under a
		// lock.
		lock (this)
		{
			stopReceviceThread();
			if (mSocket != null)
			{
				try
				{
					mSocket.Shutdown(SocketShutdown.Both); //禁用Socket的Send和Receive方法
					mSocket.Close();
					Debug.Log("Close socket: " + mHost + "/" + mPort + "; Connected=" + mSocket.Connected);
				}
				catch (Exception e)
				{
					Debug.LogWarning(e.ToString());
				}
				// Disconnected is reported only when a socket existed, even if shutdown threw, so
				// a second Close reports nothing.
				notifySocketDisconnectedAsync();
			}
			mSocket = null;
			mIsStarted = false;
		}
	}

	//发送数据包
	public void Send(byte[] bytes)
	{
		// Sending before Start reports a failure carrying a NullReferenceException instead of
		// throwing.
		if (!mIsStarted)
		{
			notifySocketSendFailedAsync(new NullReferenceException(), bytes);
			return;
		}
		try
		{
			IAsyncResult result = mSocket.BeginSend(bytes, 0, bytes.Length, SocketFlags.None, new AsyncCallback(sendCallback), bytes);
			//异步方式发送数据包，最多等待3秒
			bool success = result.AsyncWaitHandle.WaitOne(3000, true);
			// The caller waits up to 3000 ms for the send to finish; a timeout is reported, but
			// the socket stays open.
			if (!success)
			{
				Debug.Log("send time out.");
				notifySocketSendFailedAsync(new TimeoutException("send time out."), bytes);
			}
		}
		catch (Exception e)
		{
			Debug.LogError("Send error: " + e.ToString());
			notifySocketSendFailedAsync(e, bytes);
			// Only socket errors and disposed-socket errors close the connection; other errors
			// only report the failure.
			if ((e is SocketException) || (e is ObjectDisposedException))
			{
				Close();
			}
		}
	}

	/// <summary>
	/// AsyncState holds the array given to BeginSend, so the failure report carries the packet that
	/// was being sent.
	/// </summary>
	private void sendCallback(IAsyncResult result)
	{
		try
		{
			mSocket.EndSend(result);
		}
		catch (Exception e)
		{
			Debug.LogError("Send error: " + e.ToString());
			byte[] bytes = (byte[])result.AsyncState;
			notifySocketSendFailedAsync(e, bytes);
			if ((e is SocketException) || (e is ObjectDisposedException))
			{
				Close();
			}
		}
	}

	//停止接收数据线程
	private void stopReceviceThread()
	{
		if (mReceivceThread != null)
		{
			try
			{
				// Thread.Abort is not supported on this runtime: closing the socket ends the blocked
				// receive, and the thread, no longer mReceivceThread, ends quietly.
				Debug.Log("stopReceviceThread: ThreadState=" + mReceivceThread.ThreadState + "; IsAlive=" + mReceivceThread.IsAlive);
			}
			catch (Exception e)
			{
				Debug.LogWarning(e.ToString());
			}
		}
		mReceivceThread = null;
	}

	//开启接收数据线程
	private void startRecevieThread()
	{
		// Only one receive thread exists at a time; a call while one is set does nothing.
		if (mReceivceThread == null)
		{
			mReceivceThread = new Thread(
				delegate()
				{
					try
					{
						Debug.Log("mReceivceThread started: LengthType=" + mDataLengthType + "; Reverse=" + Reverse);
						byte[] lenArray;
						switch (mDataLengthType)
						{
							case TYPE_INT32:
								lenArray = new byte[4];
								break;
							default:
								lenArray = new byte[2];
								break;
						}

						// The loop ends once the socket disconnects or Close replaces
						// mReceivceThread.
						while ((mSocket != null) && mSocket.Connected && (mReceivceThread == Thread.CurrentThread))
						{
							//receive length
							for (int got = 0, rec; got < lenArray.Length; got += rec)
							{
								// Receive may return fewer bytes than asked, so the header is read
								// until it is full; 0 means the peer closed the connection.
								if ((rec = mSocket.Receive(lenArray, got, lenArray.Length - got, SocketFlags.None)) <= 0)
								{
									throw new IOException("connection closed while receiving length.");
								}
							}
							//get length
							int length;
							switch (mDataLengthType)
							{
								case TYPE_INT32:
									length = BitUtils.ToInt32(lenArray, 0, Reverse);
									break;
								default:
									length = BitUtils.ToInt16(lenArray, 0, Reverse);
									break;
							}

							// A negative decoded length is rejected and treated as a broken
							// stream.
							if (length < 0)
							{
								throw new IOException("invalid packet length: " + length);
							}

							//receive dataBuff
							byte[] dataBuff;
							using (MemoryStream ms = new MemoryStream())
							{
								// Bodies are read in chunks of at most 8192 bytes, so a 20000-byte
								// packet takes reads of 8192, 8192 and 3616 when each one fills. A
								// length of 0 gives an empty chunk and skips the loop, and the
								// resulting empty body is not delivered.
								byte[] chunk = new byte[Math.Min(length, 8192)];
								int pos = 0;
								while (pos < length)
								{
									//把每个数据块循环读完
									int rec = mSocket.Receive(chunk, 0, Math.Min(chunk.Length, length - pos), SocketFlags.None);
									if (rec <= 0)
									{
										throw new IOException("connection closed while receiving packet.");
									}
									ms.Write(chunk, 0, rec);
									pos += rec;
								}
								dataBuff = ms.ToArray();
							}
							if ((mRecevier != null) && (dataBuff.Length > 0))
							{
								try
								{
									mRecevier.onSocketReceive(dataBuff);
								}
								catch (Exception e)
								{
									Debug.LogError(e.ToString());
								}
							}
						}
						Debug.Log("mReceivceThread finished: ThreadState=" + Thread.CurrentThread.ThreadState);
					}
					catch (Exception e) when ((e is ThreadAbortException) || (mReceivceThread != Thread.CurrentThread))
					{
						// Errors from an abort, or raised after Close detached this thread, are
						// part of shutdown and are only logged.
						Debug.LogWarning(e.ToString());
					}
					catch (Exception e)
					{
						Debug.LogError(e.ToString());
						notifySocketReceiveFailedAsync(e);
						// Socket, disposed-socket and IO errors close the connection; any other
						// error ends only this thread and leaves the socket open.
						if ((e is SocketException) || (e is ObjectDisposedException) || (e is IOException))
						{
							Close();
						}
					}
				});
			mReceivceThread.Start();
		}
	}

	private void receiveCallback(IAsyncResult result)
	{
	}
}
