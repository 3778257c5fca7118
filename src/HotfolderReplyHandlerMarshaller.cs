/*
 * Writes and reads a hotfolder reply handler reference as a 4-byte stub id, never the object's
 * contents. On the client, Encode registers the local handler with a stub and sends that stub's
 * id. On the server, Encode sends the stub id of the proxy it holds. Decode reverses this: the
 * server builds or fetches a proxy for the id, and the client maps the id back to its own handler.
 */
using System.IO;

namespace Ixvera.IFace.Aai
{
    // Marshaller for HotfolderReplyHandlerI values and Streams
    public static class HotfolderReplyHandlerMarshaller
    {
        // Compute the size of the value
        public static int SizeOf(Ixvera.IFace.Aai.IHotfolderReplyHandler value)
        {
            // Fixed at 4 bytes whatever the value, since only the stub id is written.
            int messageSize = 4; // stubId
            return messageSize;
        }

        public static void Encode(BinaryWriter toSend, Ixvera.IFace.Aai.IHotfolderReplyHandler hotfolderReplyHandler, Ixvera.Proglibs.Ipc2.ConnectionHandler ch, IInterfaceBrokers brokers)
        {
            if (ch.IsServer)
            {
                // On the server the handler must be a proxy received earlier; its StubId names the
                // client's stub.
                Ixvera.Proglibs.Ipc2.IProxy proxy = (hotfolderReplyHandler as Ixvera.Proglibs.Ipc2.IProxy);
                toSend.Write(proxy.StubId);
            }
            else
            {
                // The handler is its own key, and the broker factory builds a stub wrapping it
                // when one is needed.
                Ixvera.Proglibs.Ipc2.IStub stub = ch.GetOrCreateStub(hotfolderReplyHandler, typeof(Ixvera.IFace.Aai.IHotfolderReplyHandler),
                    (key, id, handler) => (brokers.Aai.MakeHotfolderReplyHandlerStub(key, id, handler, brokers, hotfolderReplyHandler)));
                toSend.Write(stub.Id);
            }
        }

        public static Ixvera.IFace.Aai.IHotfolderReplyHandler Decode(BinaryReader data, Ixvera.Proglibs.Ipc2.ConnectionHandler ch, IInterfaceBrokers brokers)
        {
            Ixvera.IFace.Aai.IHotfolderReplyHandler instance = null;

            // The id written by Encode, read back with the matching 4-byte BinaryReader call.
            int stubId = data.ReadInt32();
            if (ch.IsServer)
            {
                // The server gets a proxy, so calling Done on it sends a message back to the
                // client.
                instance = (ch.GetOrCreateProxy(stubId, (id, handler) => (brokers.Aai.MakeHotfolderReplyHandlerProxy(id, handler, brokers))) as Ixvera.IFace.Aai.IHotfolderReplyHandler);
            }
            else
            {
                // On the client the id refers to one of its own stubs, and the brokers return the
                // handler that stub wraps.
                Ixvera.Proglibs.Ipc2.IStub stub = ch.GetStub(stubId);
                instance = (brokers.Aai.GetHotfolderReplyHandlerInstance(stub));
            }
            return instance;
        }
    }
}
