/*
 * Turns an IAuthenticateUserReplyHandler reference into a 4-byte id on the wire and back, so a
 * handler object can be passed over the connection and called from the other side. On the client
 * side, Encode registers the local handler as a stub and writes that stub's id. On the server
 * side, it writes the StubId of the proxy it already holds. Decode reverses this: the server turns
 * the id into a proxy, and the client maps it back to the instance behind its stub.
 */
namespace Ixvera.IFace.Aai
{
    #pragma warning disable
    public static class AuthenticateUserReplyHandlerMarshaller
    {
        /// <summary>
        /// Returns 4 for any value, because only the int id is written.
        /// </summary>
        public static int SizeOf(IAuthenticateUserReplyHandler value)
        {
            return sizeof(int);
        }

        public static void Encode(System.IO.BinaryWriter toSend, IAuthenticateUserReplyHandler authenticateUserReplyHandler, Ixvera.Proglibs.Ipc2.ConnectionHandler ch, IInterfaceBrokers brokers)
        {
            // On the server side the handler is expected to be a proxy made by Decode, so its
            // StubId names the client's stub.
            if(ch.IsServer)
            {
                toSend.Write((authenticateUserReplyHandler as Ixvera.Proglibs.Ipc2.IProxy).StubId);
            }
            else
            {
                // The handler object itself is passed as the stub key, and the delegate tells the
                // connection how to build a stub around it.
                Ixvera.Proglibs.Ipc2.IStub stub = ch.GetOrCreateStub(authenticateUserReplyHandler, typeof(IAuthenticateUserReplyHandler), delegate( object key, int id, Ixvera.Proglibs.Ipc2.ConnectionHandler handler) {
                    return brokers.Aai.MakeAuthenticateUserReplyHandlerStub(key, id, handler, brokers, authenticateUserReplyHandler);
                });
                toSend.Write(stub.Id);
            }
        }

        public static IAuthenticateUserReplyHandler Decode(System.IO.BinaryReader data, Ixvera.Proglibs.Ipc2.ConnectionHandler ch, IInterfaceBrokers brokers)
        {
            IAuthenticateUserReplyHandler authenticateUserReplyHandler = null;
            // Both branches consume exactly one Int32, which matches SizeOf.
            int receivedId = data.ReadInt32();
            if(ch.IsServer)
            {
                authenticateUserReplyHandler = ch.GetOrCreateProxy(receivedId, delegate(int stubId, Ixvera.Proglibs.Ipc2.ConnectionHandler handler) {
                    return brokers.Aai.MakeAuthenticateUserReplyHandlerProxy(stubId, handler, brokers);
                }) as IAuthenticateUserReplyHandler;
            }
            else
            {
                Ixvera.Proglibs.Ipc2.IStub stub = ch.GetStub(receivedId);
                authenticateUserReplyHandler = brokers.Aai.GetAuthenticateUserReplyHandlerInstance(stub);
            }
            return authenticateUserReplyHandler;
        }
    }
    #pragma warning restore
}
