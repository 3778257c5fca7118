/*
 * Writes and reads a hotfolder-notifications reference as a 4-byte stub id, so the object itself
 * stays in the process that owns it. On the client, Encode exports the local object through a stub
 * and sends the stub's id. On the server it sends the stub id of the proxy being passed back.
 * Decode turns the id into a proxy on the server, and back into the local object on the client.
 */
using System.IO;

namespace Ixvera.IFace.Aai
{
    // Marshaller for HotfolderNotificationsI values and Streams
    public static class HotfolderNotificationsMarshaller
    {
        // Compute the size of the value
        public static int SizeOf(Ixvera.IFace.Aai.IHotfolderNotifications value)
        {
            // Always 4 whatever the value, since only the int stub id is written.
            int messageSize = 4; // stubId
            return messageSize;
        }

        public static void Encode(BinaryWriter toSend, Ixvera.IFace.Aai.IHotfolderNotifications hotfolderNotifications, Ixvera.Proglibs.Ipc2.ConnectionHandler ch, IInterfaceBrokers brokers)
        {
            if (ch.IsServer)
            {
                // On the server the value must be a proxy; passing it back sends the id of the
                // client-side stub it already refers to.
                Ixvera.Proglibs.Ipc2.IProxy proxy = (hotfolderNotifications as Ixvera.Proglibs.Ipc2.IProxy);
                toSend.Write(proxy.StubId);
            }
            else
            {
                // The object itself is the lookup key, and the factory builds the stub through the
                // brokers with this object as its Instance.
                Ixvera.Proglibs.Ipc2.IStub stub = ch.GetOrCreateStub(hotfolderNotifications, typeof(Ixvera.IFace.Aai.IHotfolderNotifications),
                    (key, id, handler) => (brokers.Aai.MakeHotfolderNotificationsStub(key, id, handler, brokers, hotfolderNotifications)));
                toSend.Write(stub.Id);
            }
        }

        public static Ixvera.IFace.Aai.IHotfolderNotifications Decode(BinaryReader data, Ixvera.Proglibs.Ipc2.ConnectionHandler ch, IInterfaceBrokers brokers)
        {
            Ixvera.IFace.Aai.IHotfolderNotifications instance = null;

            // Reads the same 4-byte id that Encode wrote with BinaryWriter.Write.
            int stubId = data.ReadInt32();
            if (ch.IsServer)
            {
                // The server turns the id into a proxy that forwards calls back to the client's
                // object.
                instance = (ch.GetOrCreateProxy(stubId, (id, handler) => (brokers.Aai.MakeHotfolderNotificationsProxy(id, handler, brokers))) as Ixvera.IFace.Aai.IHotfolderNotifications);
            }
            else
            {
                // On the client the id names one of its own stubs, and the brokers return the
                // local object that stub wraps.
                Ixvera.Proglibs.Ipc2.IStub stub = ch.GetStub(stubId);
                instance = (brokers.Aai.GetHotfolderNotificationsInstance(stub));
            }
            return instance;
        }
    }
}
