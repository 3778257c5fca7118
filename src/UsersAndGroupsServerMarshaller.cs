using System.IO;
using Ixvera.Proglibs.Ipc2;

namespace Ixvera.IFace.Aai
{
    /// <summary>
    /// Custom marshaller for user types that are references.
    /// This class can be used for client and server stubs.
    /// </summary>
    public static class UsersAndGroupsServerMarshaller
    {
        public static int SizeOf(IUsersAndGroupsServer value)
        {
            // A reference always goes over the wire as one Int32 id, whatever its value.
            return 4;
        }

        public static void Encode(BinaryWriter toSend, IUsersAndGroupsServer usersAndGroupsServer,
            ConnectionHandler ch, IInterfaceBrokers brokers)
        {
            // Client side: the object is a proxy for a stub on the server, so its existing stub id
            // is sent back.
            if (!ch.IsServer)
            {
                IProxy proxy = usersAndGroupsServer as IProxy;
                // A pitfall of this is that we likely do not know the full type of the received pointer when we decode.
                // Pointers from client to server can still be "client stubs". Remember that a client stub is a
                // server proxy and a server proxy is a client stub. Therefore this is possible.
                toSend.Write(proxy.StubId);
            }
            else
            {
                // Server side: the local object gets a stub, or reuses its existing one, and that
                // stub's id is sent. The connection keys stubs by the object.
                IStub stub = ch.GetOrCreateStub(usersAndGroupsServer, typeof(IUsersAndGroupsServer),
                    (key, id, handler) =>
                    {
                        return brokers.Aai.MakeUsersAndGroupsServerStub(key, id, handler,
                            brokers, usersAndGroupsServer);
                    }
                );
                toSend.Write(stub.Id);
            }
        }

        public static IUsersAndGroupsServer Decode(BinaryReader data, ConnectionHandler ch, IInterfaceBrokers brokers)
        {
            IUsersAndGroupsServer usersAndGroupsServer = null;
            int stubId = data.ReadInt32();
            // On the client, an id names a server stub. An existing proxy is reused, or a new one
            // is made for it.
            if (!ch.IsServer) // Client
            {
                IProxy eagerProxy = ch.GetOrCreateProxy(stubId, (int stubIDLocal, ConnectionHandler handler) =>
                {
                    return brokers.Aai.MakeUsersAndGroupsServerProxy(stubIDLocal, handler, brokers);
                });
                usersAndGroupsServer = eagerProxy as IUsersAndGroupsServer;
            }
            else // Server
            {
                // On the server, an id that comes back must belong to a stub this side created
                // earlier. The real instance is taken from that stub.
                IStub lazyStub = ch.GetStub(stubId); // Discovered stubs were created by IInterfaceBroker. 
                usersAndGroupsServer = brokers.Aai.GetUsersAndGroupsServerInstance(lazyStub);
            }

            return usersAndGroupsServer;
        }
    }
}
