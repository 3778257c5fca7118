/*
 * Writes and reads a hotfolder server reference as a 4-byte stub id, with the roles reversed from
 * the notification and reply-handler marshallers. Here the server owns the object. On the server,
 * Encode exports the object through a stub, and Decode maps a received id back to the local
 * object. On the client, Encode sends the stub id of the proxy it holds, and Decode builds or
 * fetches a proxy for a received id.
 */
using System.IO;

namespace Ixvera.IFace.Aai
{
    // Marshaller for HotfolderServerI values and Streams
    public static class HotfolderServerMarshaller
    {
        // Compute the size of the value
        public static int SizeOf(Ixvera.IFace.Aai.IHotfolderServer value)
        {
            // Always 4 bytes, whatever the value, for the stub id.
            int messageSize = 4; // stubId
            return messageSize;
        }

        public static void Encode(BinaryWriter toSend, Ixvera.IFace.Aai.IHotfolderServer hotfolderServer, Ixvera.Proglibs.Ipc2.ConnectionHandler ch, IInterfaceBrokers brokers)
        {
            if (!ch.IsServer)
            {
                // On the client the server object must be a proxy; its StubId names the
                // server-side stub.
                Ixvera.Proglibs.Ipc2.IProxy proxy = (hotfolderServer as Ixvera.Proglibs.Ipc2.IProxy);
                toSend.Write(proxy.StubId);
            }
            else
            {
                // The server exports its own object, using the object as key and building the stub
                // through the brokers.
                Ixvera.Proglibs.Ipc2.IStub stub = ch.GetOrCreateStub(hotfolderServer, typeof(Ixvera.IFace.Aai.IHotfolderServer),
                    (key, id, handler) => (brokers.Aai.MakeHotfolderServerStub(key, id, handler, brokers, hotfolderServer)));
                toSend.Write(stub.Id);
            }
        }

        public static Ixvera.IFace.Aai.IHotfolderServer Decode(BinaryReader data, Ixvera.Proglibs.Ipc2.ConnectionHandler ch, IInterfaceBrokers brokers)
        {
            Ixvera.IFace.Aai.IHotfolderServer instance = null;

            int stubId = data.ReadInt32();
            // Negated test: here the client, not the server, receives proxies.
            if (!ch.IsServer)
            {
                // The client gets a proxy whose calls travel to the server's object.
                instance = (ch.GetOrCreateProxy(stubId, (id, handler) => (brokers.Aai.MakeHotfolderServerProxy(id, handler, brokers))) as Ixvera.IFace.Aai.IHotfolderServer);
            }
            else
            {
                // On the server the id names one of its own stubs, and the brokers return the
                // object that stub wraps.
                Ixvera.Proglibs.Ipc2.IStub stub = ch.GetStub(stubId);
                instance = (brokers.Aai.GetHotfolderServerInstance(stub));
            }
            return instance;
        }
    }
}
