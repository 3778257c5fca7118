// Stand-in for the outside Ixvera.Proglibs.Ipc2 framework: registering a server and connecting to
// it over TCP, written from what the aai library calls.
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace Ixvera.Proglibs.Ipc2
{
	/// <summary>
	/// Base of a service's connector. The server listens on the port named by the environment
	/// variable IPC2_PORT (DEFAULT_PORT when unset), on loopback unless remote access is allowed.
	/// </summary>
	public class Connector
	{
		public const string PORT_SETTING = "IPC2_PORT";
		public const int DEFAULT_PORT = 47620;

		private readonly object mLock = new object();
		private readonly List<ConnectionHandler> mServerConnections = new List<ConnectionHandler>();
		private TcpListener mListener;
		private string mProtocolChksum;

		public static int Port
		{
			get
			{
				string setting = Environment.GetEnvironmentVariable(PORT_SETTING);
				return string.IsNullOrEmpty(setting) ? DEFAULT_PORT : int.Parse(setting);
			}
		}

		public void SetProtocolChksum(string chksum)
		{
			mProtocolChksum = chksum;
		}

		/// <summary>
		/// Starts listening; every accepted connection gets its own bootstrap stub (id 0) made by
		/// stubFactory for instance.
		/// </summary>
		public void RegisterServerImpl(string service, bool allowRemote, Type type, object instance,
			Func<object, int, ConnectionHandler, IStub> stubFactory, List<string> interfaceNames)
		{
			var listener = new TcpListener(allowRemote ? IPAddress.Any : IPAddress.Loopback, Port);
			listener.Server.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
			listener.Start();
			lock (mLock)
			{
				mListener = listener;
			}
			new Thread(() => AcceptLoop(listener, type, instance, stubFactory, interfaceNames))
			{
				IsBackground = true,
				Name = "Ipc2 " + service
			}.Start();
		}

		/// <summary>
		/// Stops listening and closes every connection the server accepted.
		/// </summary>
		public void UnregisterServerImpl()
		{
			List<ConnectionHandler> connections;
			lock (mLock)
			{
				mListener?.Stop();
				mListener = null;
				connections = new List<ConnectionHandler>(mServerConnections);
				mServerConnections.Clear();
			}
			foreach (var ch in connections)
			{
				ch.Close();
			}
		}

		/// <summary>
		/// Connects to the service on host; a null host is this machine.
		/// </summary>
		public ConnectionHandler ConnectImpl(string service, string host, List<string> interfaceNames)
		{
			var client = new TcpClient();
			if (host == null)
			{
				client.Connect(IPAddress.Loopback, Port);
			}
			else
			{
				client.Connect(host, Port);
			}
			var ch = new ConnectionHandler(client.Client, false, interfaceNames);
			ch.Start();
			return ch;
		}

		public void DisconnectImpl(ConnectionHandler ch)
		{
			ch.Close();
		}

		private void AcceptLoop(TcpListener listener, Type type, object instance,
			Func<object, int, ConnectionHandler, IStub> stubFactory, List<string> interfaceNames)
		{
			while (true)
			{
				Socket socket;
				try
				{
					socket = listener.AcceptSocket();
				}
				catch (Exception e) when (e is SocketException || e is ObjectDisposedException || e is InvalidOperationException)
				{
					return;
				}
				var ch = new ConnectionHandler(socket, true, interfaceNames);
				ch.AddBootstrapStub(instance, type, stubFactory);
				lock (mLock)
				{
					if (mListener != listener)
					{
						socket.Close();
						return;
					}
					mServerConnections.Add(ch);
				}
				ch.Closed += Forget;
				ch.Start();
			}
		}

		private void Forget(ConnectionHandler ch)
		{
			lock (mLock)
			{
				mServerConnections.Remove(ch);
			}
		}
	}
}
