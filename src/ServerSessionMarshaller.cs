/*
 * Converts IServerSession references to and from a 4-byte id on the wire. The client side sends
 * the stub id of the proxy it holds and turns received ids into proxies. The server side registers
 * the object under a stub and maps incoming ids back to that stub's instance.
 */
using System.IO;
using Ixvera.Proglibs.Dus;
using Ixvera.Proglibs.Ipc2;

namespace Ixvera.IFace.Aai
{	
	public static class ServerSessionMarshaller
	{
		public static int SizeOf(IServerSession value)
		{
			// Every value takes one 4-byte int id, whatever the session.
			return 4;
		}

		public static void Encode(BinaryWriter toSend, IServerSession serverSession, ConnectionHandler ch, IInterfaceBrokers brokers)
		{
			if (!ch.IsServer)
			{
				// On the client the value is expected to be a proxy, whose stub id names the
				// server object.
				IProxy serverSessionProxy = serverSession as IProxy;
				toSend.Write(serverSessionProxy.StubId);
				return;
			}
			IStub serverSessionStub = ch.GetOrCreateStub(serverSession, typeof(IServerSession), (key, id, handler) => 
						brokers.Aai.MakeServerSessionStub(key, id, handler, brokers, serverSession));
			toSend.Write(serverSessionStub.Id);
		}

		public static IServerSession Decode(BinaryReader data, ConnectionHandler ch, IInterfaceBrokers brokers)
		{
			IServerSession serverSessionResult = null;
			int serverSessionId = data.ReadInt32();
			if (!ch.IsServer)
			{
				serverSessionResult =
									ch.GetOrCreateProxy(serverSessionId, (stubId, handler) => brokers.Aai.MakeServerSessionProxy(stubId, handler, brokers)) as IServerSession;
				return serverSessionResult;
			}
			IStub serverSessionStub = ch.GetStub(serverSessionId);
			serverSessionResult = brokers.Aai.GetServerSessionInstance(serverSessionStub);
			return serverSessionResult;
		}
	}
}
