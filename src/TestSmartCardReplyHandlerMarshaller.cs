/*
 * Maps an ITestSmartCardReplyHandler to a 4-byte id and back. The server writes the stub id
 * carried by its proxy. The client registers the handler as a stub, keyed by the handler object,
 * and writes the stub's id. Decoding gives the server a proxy for the id, and gives the client the
 * handler behind one of its own stubs.
 */
using System.IO;
using Ixvera.Proglibs.Ipc2;

namespace Ixvera.IFace.Aai
{
    public static class TestSmartCardReplyHandlerMarshaller
    {
        public static int SizeOf(ITestSmartCardReplyHandler value)
        {
            // Always 4 bytes, because the handler travels as an int id only.
            return 4;
        }

		public static void Encode(BinaryWriter toSend, ITestSmartCardReplyHandler testSmartCardReplyHandler, ConnectionHandler ch, IInterfaceBrokers brokers)
        {
            /* If server, check if the proxy exists */
            if (ch.IsServer)
            {
                IProxy proxy = testSmartCardReplyHandler as IProxy;

                toSend.Write(proxy.StubId);
            }
            /* In the client, check if the stub exists */
            else
            {
                // Reusing the handler as the key gives one stub id per handler object.
                IStub stub = ch.GetOrCreateStub(testSmartCardReplyHandler, typeof(ITestSmartCardReplyHandler), (key, id, handler) =>
                {
					return brokers.Aai.MakeTestSmartCardReplyHandlerStub(key, id, handler, brokers, testSmartCardReplyHandler);
                });

                toSend.Write(stub.Id);
            }
        }

        public static ITestSmartCardReplyHandler Decode(BinaryReader data, ConnectionHandler ch, IInterfaceBrokers brokers)
        {
			ITestSmartCardReplyHandler obj = null;;
            int stubId = data.ReadInt32();

            if (ch.IsServer)
            {
				// Returns the proxy for this id, building it through the broker factory.
				obj = ch.GetOrCreateProxy(stubId, (id, handler) =>
                {
					return brokers.Aai.MakeTestSmartCardReplyHandlerProxy(id, handler, brokers);
                }) as ITestSmartCardReplyHandler;
            }
            else
            {
                // Looks up a stub this client registered earlier, then asks the broker for its
                // handler.
                IStub stub = ch.GetStub(stubId);
				obj = brokers.Aai.GetTestSmartCardReplyHandlerInstance(stub);
            }

            return obj;
        }
    }
}
