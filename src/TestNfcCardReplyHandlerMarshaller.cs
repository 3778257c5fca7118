/*
 * Converts an ITestNfcCardReplyHandler to and from a 4-byte id. When sending from the server, the
 * handler is a proxy and its peer stub id is written. When sending from the client, the handler is
 * registered, or found, as a stub and that stub's id is written. On receipt the server gets a
 * proxy for the id, and the client gets back the object behind its own stub.
 */
using System.IO;
using Ixvera.Proglibs.Ipc2;

namespace Ixvera.IFace.Aai
{
    public static class TestNfcCardReplyHandlerMarshaller
    {
        /// <summary>
        /// Fixed 4 bytes, since only the id is sent.
        /// </summary>
        public static int SizeOf(ITestNfcCardReplyHandler value)
        {
            return 4;
        }

		public static void Encode(BinaryWriter toSend, ITestNfcCardReplyHandler testNfcCardReplyHandler, ConnectionHandler ch, IInterfaceBrokers brokers)
        {
            /* If server, check if the proxy exists */
            if (ch.IsServer)
            {
                IProxy proxy = testNfcCardReplyHandler as IProxy;

                toSend.Write(proxy.StubId);
            }
            /* In the client, check if the stub exists */
            else
            {
                // The handler object is the stub key, so sending the same handler again reuses its
                // stub id.
                IStub stub = ch.GetOrCreateStub(testNfcCardReplyHandler, typeof(ITestNfcCardReplyHandler), (key, id, handler) =>
                {
					return brokers.Aai.MakeTestNfcCardReplyHandlerStub(key, id, handler, brokers, testNfcCardReplyHandler);
                });

                toSend.Write(stub.Id);
            }
        }

        public static ITestNfcCardReplyHandler Decode(BinaryReader data, ConnectionHandler ch, IInterfaceBrokers brokers)
        {
			ITestNfcCardReplyHandler obj = null;;
            int stubId = data.ReadInt32();

            if (ch.IsServer)
            {
				// The broker factory builds a proxy for this id.
				obj = ch.GetOrCreateProxy(stubId, (id, handler) =>
                {
					return brokers.Aai.MakeTestNfcCardReplyHandlerProxy(id, handler, brokers);
                }) as ITestNfcCardReplyHandler;
            }
            else
            {
                // The id is one the client created in Encode, so it maps back to the original
                // local handler.
                IStub stub = ch.GetStub(stubId);
				obj = brokers.Aai.GetTestNfcCardReplyHandlerInstance(stub);
            }

            return obj;
        }
    }
}
