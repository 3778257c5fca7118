using System.IO;
using Ixvera.Proglibs.Ipc2;

namespace Ixvera.IFace.Aai
{
    /// <summary>
    /// Custom marshaller for user types that are references.
    /// This class can be used for client and server stubs.
    /// </summary>
    public static class GetEmailAddressesReplyHandlerMarshaller
    {
        public static int SizeOf(IGetEmailAddressesReplyHandler value)
        {
            // Handlers always cross as a single Int32 id.
            return 4;
        }

        public static void Encode(BinaryWriter toSend, IGetEmailAddressesReplyHandler getEmailAddressesReplyHandler,
            ConnectionHandler ch, IInterfaceBrokers brokers)
        {
            // The direction is the reverse of UsersAndGroupsServer. Handlers are created on the
            // client, so the server holds proxies and sends their stub ids back.
            if (ch.IsServer)
            {
                IProxy proxy = getEmailAddressesReplyHandler as IProxy;
                // A pitfall of this is that we likely do not know the full type of the received pointer when we decode.
                // Pointers from client to server can still be "client stubs". Remember that a client stub is a
                // server proxy and a server proxy is a client stub. Therefore this is possible.
                toSend.Write(proxy.StubId);
            }
            else
            {
                // The client registers a stub for its local handler, reusing any existing one, and
                // sends that id.
                IStub stub = ch.GetOrCreateStub(getEmailAddressesReplyHandler, typeof(IGetEmailAddressesReplyHandler),
                    (key, id, handler) =>
                    {
                        return brokers.Aai.MakeGetEmailAddressesReplyHandlerStub(key, id, handler,
                            brokers, getEmailAddressesReplyHandler);
                    }
                );
                toSend.Write(stub.Id);
            }
        }

        public static IGetEmailAddressesReplyHandler Decode(BinaryReader data, ConnectionHandler ch,
            IInterfaceBrokers brokers)
        {
            IGetEmailAddressesReplyHandler getEmailAddressesReplyHandler = null;
            int stubId = data.ReadInt32();
            // On the server, the id names a client stub, so a proxy is created for it or reused.
            if (ch.IsServer) // Server
            {
                IProxy eagerProxy = ch.GetOrCreateProxy(stubId, (int stubIDLocal, ConnectionHandler handler) =>
                {
                    return brokers.Aai.MakeGetEmailAddressesReplyHandlerProxy(stubIDLocal, handler, brokers);
                });
                getEmailAddressesReplyHandler = eagerProxy as IGetEmailAddressesReplyHandler;
            }
            else // Client
            {
                // On the client, the id must refer to a stub registered earlier by Encode.
                IStub lazyStub = ch.GetStub(stubId); // Discovered stubs were created by IInterfaceBroker. 
                getEmailAddressesReplyHandler = brokers.Aai.GetGetEmailAddressesReplyHandlerInstance(lazyStub);
            }

            return getEmailAddressesReplyHandler;
        }
    }
}
