/*
 * Turns an IGetDomainGroupsReplyHandler reference into a 4-byte id on the wire and back. On the
 * client side, Encode registers the local handler as a stub and writes its id. On the server side,
 * it writes the StubId of the proxy it holds. Decode maps the id back: the server gets or creates
 * a proxy, and the client looks up its stub and returns the instance behind it.
 */
namespace Ixvera.IFace.Aai
{
    #pragma warning disable
    public static class GetDomainGroupsReplyHandlerMarshaller
    {
        /// <summary>
        /// Returns 4 for any value, because only the int id is written.
        /// </summary>
        public static int SizeOf(IGetDomainGroupsReplyHandler value)
        {
            return sizeof(int);
        }

        public static void Encode(System.IO.BinaryWriter toSend, IGetDomainGroupsReplyHandler getDomainGroupsReplyHandler, Ixvera.Proglibs.Ipc2.ConnectionHandler ch, IInterfaceBrokers brokers)
        {
            // On the server side the handler is expected to be a proxy, so its StubId names the
            // client's stub.
            if(ch.IsServer)
            {
                toSend.Write((getDomainGroupsReplyHandler as Ixvera.Proglibs.Ipc2.IProxy).StubId);
            }
            else
            {
                // The handler itself is the stub key, and the delegate tells the connection how to
                // wrap it in a stub.
                Ixvera.Proglibs.Ipc2.IStub stub = ch.GetOrCreateStub(getDomainGroupsReplyHandler, typeof(IGetDomainGroupsReplyHandler), delegate( object key, int id, Ixvera.Proglibs.Ipc2.ConnectionHandler handler) {
                    return brokers.Aai.MakeGetDomainGroupsReplyHandlerStub(key, id, handler, brokers, getDomainGroupsReplyHandler);
                });
                toSend.Write(stub.Id);
            }
        }

        public static IGetDomainGroupsReplyHandler Decode(System.IO.BinaryReader data, Ixvera.Proglibs.Ipc2.ConnectionHandler ch, IInterfaceBrokers brokers)
        {
            IGetDomainGroupsReplyHandler getDomainGroupsReplyHandler = null;
            // Both branches consume exactly one Int32, which matches SizeOf.
            int receivedId = data.ReadInt32();
            if(ch.IsServer)
            {
                // The delegate builds a proxy for this stub id when the connection needs a new
                // one.
                getDomainGroupsReplyHandler = ch.GetOrCreateProxy(receivedId, delegate(int stubId, Ixvera.Proglibs.Ipc2.ConnectionHandler handler) {
                    return brokers.Aai.MakeGetDomainGroupsReplyHandlerProxy(stubId, handler, brokers);
                }) as IGetDomainGroupsReplyHandler;
            }
            else
            {
                Ixvera.Proglibs.Ipc2.IStub stub = ch.GetStub(receivedId);
                getDomainGroupsReplyHandler = brokers.Aai.GetGetDomainGroupsReplyHandlerInstance(stub);
            }
            return getDomainGroupsReplyHandler;
        }
    }
    #pragma warning restore
}
