/*
 * Converts a test NFC card PIN code reply handler to and from a single Int32 id on the wire. The
 * connection's IsServer flag decides the roles. When it is true, Encode writes the StubId of the
 * object it is given, and Decode gets or creates a proxy for the received id. When it is false,
 * Encode registers the handler as a stub through a factory lambda and writes that stub's id, and
 * Decode looks up the stub by id and resolves its instance. SizeOf matches the four bytes written.
 */
using System.IO;
using Ixvera.Proglibs.Ipc2;

namespace Ixvera.IFace.Aai
{
    public static class TestNfcCardPinCodeReplyHandlerMarshaller
    {
        public static int SizeOf(ITestNfcCardPinCodeReplyHandler value)
        {
            // The wire form is one Int32 id in every case, so the size is a constant 4 whatever
            // the handler is.
            return 4;
        }

        public static void Encode(
            BinaryWriter toSend,
            ITestNfcCardPinCodeReplyHandler testNfcCardPinCodeReplyHandler,
            ConnectionHandler ch,
            IInterfaceBrokers brokers)
        {
            if (ch.IsServer)
            {
                // On the server side the handler must implement IProxy, because the id written is
                // its StubId and not a new stub id.
                var clazz = testNfcCardPinCodeReplyHandler as IProxy;
                toSend.Write(clazz.StubId);
            }
            else
            {
                // The lambda runs only if the connection needs a new stub. It closes over the
                // handler so the stub made by the broker wraps this exact object.
                var stubWrapper = ch.GetOrCreateStub(
                    testNfcCardPinCodeReplyHandler,
                    typeof(ITestNfcCardPinCodeReplyHandler),
                    (key, id, handler) => 
                    {
                        return brokers.Aai.MakeTestNfcCardPinCodeReplyHandlerStub(key, id, handler, brokers, testNfcCardPinCodeReplyHandler);
                    });
                toSend.Write(stubWrapper.Id);
            }
        }

        public static ITestNfcCardPinCodeReplyHandler Decode(BinaryReader data, ConnectionHandler ch, IInterfaceBrokers brokers)
        {
            ITestNfcCardPinCodeReplyHandler handle = null;

            // The id is read before branching, so both roles consume exactly four bytes from the
            // reader.
            var receivedStubId = data.ReadInt32();
            if (ch.IsServer)
            {
                var clazz = ch.GetOrCreateProxy(receivedStubId, (stubId, handler) => 
                {
                    return brokers.Aai.MakeTestNfcCardPinCodeReplyHandlerProxy(stubId, handler, brokers);
                });
                handle = clazz as ITestNfcCardPinCodeReplyHandler;
            }
            else
            {
                // On this side the id must name a stub already known to the connection, since
                // GetStub is used rather than a get-or-create call.
                var stubWrapper = ch.GetStub(receivedStubId);
                handle = brokers.Aai.GetTestNfcCardPinCodeReplyHandlerInstance(stubWrapper);
            }

            return handle;
        }
    }
}
