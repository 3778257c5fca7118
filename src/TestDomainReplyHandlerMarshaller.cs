/*
 * Converts an ITestDomainReplyHandler reference to and from a single int id on the wire. The
 * client side sends the id of a stub wrapping its local handler. The server side sends back the
 * StubId of the proxy it holds. Decode turns a received id into a proxy on the server side, and
 * into the stub's local instance on the client side.
 */
namespace Ixvera.IFace.Aai
{
    #pragma warning disable
    public static class TestDomainReplyHandlerMarshaller
    {
        /// <summary>
        /// Returns 4 for any value, because only the int id is written.
        /// </summary>
        public static int SizeOf(ITestDomainReplyHandler value)
        {
            return sizeof(int);
        }

        public static void Encode(System.IO.BinaryWriter toSend, ITestDomainReplyHandler testDomainReplyHandler, Ixvera.Proglibs.Ipc2.ConnectionHandler ch, IInterfaceBrokers brokers)
        {
            if(ch.IsServer)
            {
                // On the server side the handler is expected to be a proxy, so its StubId names
                // the client's stub.
                toSend.Write((testDomainReplyHandler as Ixvera.Proglibs.Ipc2.IProxy).StubId);
            }
            else
            {
                // The handler object is passed as the stub key, and the delegate builds the stub
                // around it.
                Ixvera.Proglibs.Ipc2.IStub stub = ch.GetOrCreateStub(testDomainReplyHandler, typeof(ITestDomainReplyHandler), delegate( object key, int id, Ixvera.Proglibs.Ipc2.ConnectionHandler handler) {
                    return brokers.Aai.MakeTestDomainReplyHandlerStub(key, id, handler, brokers, testDomainReplyHandler);
                });
                toSend.Write(stub.Id);
            }
        }

        public static ITestDomainReplyHandler Decode(System.IO.BinaryReader data, Ixvera.Proglibs.Ipc2.ConnectionHandler ch, IInterfaceBrokers brokers)
        {
            ITestDomainReplyHandler testDomainReplyHandler = null;
            // Both branches consume exactly one Int32, which matches SizeOf.
            int receivedId = data.ReadInt32();
            if(ch.IsServer)
            {
                testDomainReplyHandler = ch.GetOrCreateProxy(receivedId, delegate(int stubId, Ixvera.Proglibs.Ipc2.ConnectionHandler handler) {
                    return brokers.Aai.MakeTestDomainReplyHandlerProxy(stubId, handler, brokers);
                }) as ITestDomainReplyHandler;
            }
            else
            {
                // On the client side the id refers to a stub this side created earlier in Encode.
                Ixvera.Proglibs.Ipc2.IStub stub = ch.GetStub(receivedId);
                testDomainReplyHandler = brokers.Aai.GetTestDomainReplyHandlerInstance(stub);
            }
            return testDomainReplyHandler;
        }
    }
    #pragma warning restore
}
