// Stand-in for the outside Ixvera.Proglibs.Ipc2 framework: one TCP connection with its tables of
// stubs and proxies, written from what the aai library calls.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;

namespace Ixvera.Proglibs.Ipc2
{
	/// <summary>
	/// Carries calls both ways over one socket. A frame is its length (Int32), a kind byte
	/// (request or reply), the request number (Int32) and the message bytes. A request's message
	/// starts with the stub id, the module id and the function id.
	/// </summary>
	public class ConnectionHandler
	{
		private const byte REQUEST = 0;
		private const byte REPLY = 1;

		private readonly Socket mSocket;
		private readonly NetworkStream mStream;
		private readonly List<string> mInterfaceNames;
		private readonly object mWriteLock = new object();
		private readonly object mLock = new object();
		private readonly Dictionary<int, TaskCompletionSource<ByteStream>> mPending = new Dictionary<int, TaskCompletionSource<ByteStream>>();
		private readonly Dictionary<int, IStub> mStubs = new Dictionary<int, IStub>();
		private readonly Dictionary<Type, Dictionary<object, IStub>> mStubsByKey = new Dictionary<Type, Dictionary<object, IStub>>();
		private readonly Dictionary<int, WeakReference<IProxy>> mProxies = new Dictionary<int, WeakReference<IProxy>>();
		private int mNextRequest;
		private int mNextStubId = 1;

		internal ConnectionHandler(Socket socket, bool isServer, List<string> interfaceNames)
		{
			mSocket = socket;
			mSocket.NoDelay = true;
			mStream = new NetworkStream(socket, true);
			IsServer = isServer;
			mInterfaceNames = new List<string>(interfaceNames);
			IsConnected = true;
		}

		public bool IsServer { get; }
		public bool IsConnected { get; private set; }

		/// <summary>
		/// Raised once, when the connection is lost or closed.
		/// </summary>
		internal event Action<ConnectionHandler> Closed;

		internal void Start()
		{
			new Thread(ReadLoop) { IsBackground = true, Name = "Ipc2 reader" }.Start();
		}

		/// <summary>
		/// Makes the stub with id 0, the one the client's first request addresses.
		/// </summary>
		internal void AddBootstrapStub(object key, Type type, Func<object, int, ConnectionHandler, IStub> factory)
		{
			lock (mLock)
			{
				AddStub(key, type, factory(key, 0, this));
			}
		}

		public byte GetModuleId(string interfaceName)
		{
			int index = mInterfaceNames.IndexOf(interfaceName);
			Dus.Dus.Assert(index >= 0, "Unknown interface " + interfaceName);
			return (byte)index;
		}

		public ByteStream Allocate(int size)
		{
			return new ByteStream(new byte[size], true);
		}

		public void Free(ByteStream stream)
		{
			if (stream != null)
			{
				stream.Dispose();
			}
		}

		/// <summary>
		/// Sends a request and returns the peer's reply, or null when the connection is lost. The
		/// reply is awaited whatever awaitResponse says, since every caller reads or frees it.
		/// </summary>
		public ByteStream Send(ByteStream data, bool awaitResponse)
		{
			var reply = new TaskCompletionSource<ByteStream>(TaskCreationOptions.RunContinuationsAsynchronously);
			int request;
			lock (mLock)
			{
				if (!IsConnected)
				{
					return null;
				}
				request = ++mNextRequest;
				mPending[request] = reply;
			}
			byte[] message = data.Written();
			Free(data);
			WriteFrame(REQUEST, request, message);
			return reply.Task.Result;
		}

		public IStub GetOrCreateStub(object key, Type type, Func<object, int, ConnectionHandler, IStub> factory)
		{
			lock (mLock)
			{
				Dictionary<object, IStub> stubs;
				IStub stub;
				if (mStubsByKey.TryGetValue(type, out stubs) && stubs.TryGetValue(key, out stub))
				{
					stub.IncreaseReferenceCount();
					return stub;
				}
				stub = factory(key, mNextStubId++, this);
				AddStub(key, type, stub);
				return stub;
			}
		}

		public IStub GetStub(int id)
		{
			lock (mLock)
			{
				IStub stub;
				mStubs.TryGetValue(id, out stub);
				return stub;
			}
		}

		public IProxy GetOrCreateProxy(int stubId, Func<int, ConnectionHandler, IProxy> factory)
		{
			lock (mLock)
			{
				WeakReference<IProxy> known;
				IProxy proxy;
				if (mProxies.TryGetValue(stubId, out known) && known.TryGetTarget(out proxy))
				{
					proxy.IncreaseReferenceCount();
					return proxy;
				}
				proxy = factory(stubId, this);
				mProxies[stubId] = new WeakReference<IProxy>(proxy);
				return proxy;
			}
		}

		public void RemoveProxy(int stubId)
		{
			lock (mLock)
			{
				mProxies.Remove(stubId);
			}
		}

		/// <summary>
		/// Lowers the stub's count; at zero the stub is dropped from this connection.
		/// </summary>
		public void DecreaseStubReferenceCount(IStub stub, int amount, Type type)
		{
			lock (mLock)
			{
				if (stub.DecreaseReferenceCount(amount) == 0)
				{
					mStubs.Remove(stub.Id);
					mStubsByKey[type].Remove(stub.Key);
				}
			}
		}

		internal void Close()
		{
			List<TaskCompletionSource<ByteStream>> pending;
			lock (mLock)
			{
				if (!IsConnected)
				{
					return;
				}
				IsConnected = false;
				pending = new List<TaskCompletionSource<ByteStream>>(mPending.Values);
				mPending.Clear();
				mStubs.Clear();
				mStubsByKey.Clear();
				mProxies.Clear();
			}
			mSocket.Close();
			foreach (var reply in pending)
			{
				reply.TrySetResult(null);
			}
			Closed?.Invoke(this);
		}

		private void AddStub(object key, Type type, IStub stub)
		{
			Dictionary<object, IStub> stubs;
			if (!mStubsByKey.TryGetValue(type, out stubs))
			{
				stubs = new Dictionary<object, IStub>(ReferenceEqualityComparer.Instance);
				mStubsByKey[type] = stubs;
			}
			stubs[key] = stub;
			mStubs[stub.Id] = stub;
		}

		private void WriteFrame(byte kind, int request, byte[] message)
		{
			var frame = new MemoryStream(9 + message.Length);
			var writer = new BinaryWriter(frame);
			writer.Write(5 + message.Length);
			writer.Write(kind);
			writer.Write(request);
			writer.Write(message);
			try
			{
				lock (mWriteLock)
				{
					mStream.Write(frame.GetBuffer(), 0, (int)frame.Length);
				}
			}
			catch (Exception e) when (e is IOException || e is ObjectDisposedException)
			{
				Close();
			}
		}

		private void ReadLoop()
		{
			try
			{
				var reader = new BinaryReader(mStream);
				while (true)
				{
					int length = reader.ReadInt32();
					byte kind = reader.ReadByte();
					int request = reader.ReadInt32();
					byte[] message = reader.ReadBytes(length - 5);
					if (message.Length != length - 5)
					{
						break;
					}
					if (kind == REPLY)
					{
						TaskCompletionSource<ByteStream> reply;
						lock (mLock)
						{
							mPending.Remove(request, out reply);
						}
						reply?.TrySetResult(new ByteStream(message, false));
					}
					else
					{
						// Off the reading thread, so the called method may itself call the peer
						// and get its reply.
						new Thread(() => Dispatch(request, message)) { IsBackground = true, Name = "Ipc2 call" }.Start();
					}
				}
			}
			catch (Exception e) when (e is IOException || e is ObjectDisposedException)
			{
			}
			Close();
		}

		private void Dispatch(int request, byte[] message)
		{
			var data = new ByteStream(message, false);
			int stubId = data.Reader.ReadInt32();
			int methodId = message.Length >= 9 ? BitConverter.ToInt32(message, 5) : -1;
			IStub stub = GetStub(stubId);
			ByteStream result = null;
			if (stub == null)
			{
				System.Diagnostics.Trace.WriteLine("Ipc2: call to unknown stub " + stubId);
			}
			else
			{
				if (stub.LogCall(methodId))
				{
					System.Diagnostics.Trace.WriteLine("Ipc2: call " + methodId + " on stub " + stubId + " (" + stub.GetType().Name + ")");
				}
				try
				{
					result = stub.Receive(data, this);
				}
				catch (Exception e)
				{
					System.Diagnostics.Trace.WriteLine("Ipc2: call " + methodId + " on stub " + stubId + " failed: " + e.Message);
				}
			}
			WriteFrame(REPLY, request, result == null ? new byte[0] : result.Written());
			Free(result);
		}
	}
}
