/*
 * Converts an IClusterSecurityServer reference to and from one int on the wire, so the object
 * itself never crosses the connection. The connection's IsServer flag picks the side. A client
 * writes and reads proxy stub ids, while a server registers or looks up stubs that wrap real
 * instances. Decode on one side reverses what Encode wrote on the other.
 */
using System.IO;
using Ixvera.Proglibs.Dus;
using Ixvera.Proglibs.Ipc2;


namespace Ixvera.IFace.Aai
{
    public static class ClusterSecurityServerMarshaller
    {
        /// <summary>
        /// The encoded form is one int id, whatever the value, so a caller can size a message
        /// without looking at the object.
        /// </summary>
        public static int SizeOf(IClusterSecurityServer value) { return sizeof(int); }

        public static void Encode(BinaryWriter toSend, IClusterSecurityServer clusterSecurityServer, ConnectionHandler ch, IInterfaceBrokers brokers)
        {
            if (!ch.IsServer)
            {
                // On the client the reference is expected to be a proxy, such as one made by
                // Decode here, and only its remote stub id is written.
                var proxy = clusterSecurityServer as IProxy;
                toSend.Write(proxy.StubId);
            }
            else
            {
                // The same object, as key, maps to one stub, so passing it twice sends the same
                // id. The factory lambda runs only when no stub exists yet.
                var stub = ch.GetOrCreateStub(clusterSecurityServer, typeof(IClusterSecurityServer), (key, id, handler) => brokers.Aai.MakeClusterSecurityServerStub(key, id, handler, brokers, clusterSecurityServer));
                toSend.Write(stub.Id);
            }
        }

        public static IClusterSecurityServer Decode(BinaryReader data, ConnectionHandler ch, IInterfaceBrokers brokers)
        {
            IClusterSecurityServer retVal = null;

            int id = data.ReadInt32();

            if (!ch.IsServer)
            {
                retVal = ch.GetOrCreateProxy(id, (stubId, handler) => brokers.Aai.MakeClusterSecurityServerProxy(stubId, handler, brokers)) as IClusterSecurityServer;
            }
            else
            {
                // On the server an incoming id names a stub this side created earlier, and the
                // real instance is recovered from it.
                var stub = ch.GetStub(id);
                retVal = brokers.Aai.GetClusterSecurityServerInstance(stub);
            }

            return retVal;
        }

    } // class ClusterSecurityServerMarshaller
} // namespace
