namespace Ixvera.IFace.Aai
{
    using System;
    using System.IO;
    using Ixvera.Proglibs.Dus;
    using Ixvera.Proglibs.Ipc2;


    #region 	// Type: EmailAddressServer

    /// <summary>Marshaller for interface EmailAddressServer</summary>
    public static class EmailAddressServerMarshaller
    {
        /// <summary>Returns the size of an EmailAddressServer when marshaled</summary>
        /// <param name="value">The instance to marshal</param>
        /// <returns>The size required to store the instance contents</returns>
        public static int SizeOf(IEmailAddressServer value)
        {
            // Interfaces are marshaled as integer stub ids
            return sizeof(int);
        }

        /// <summary>Encodes an EmailAddressServer value</summary>
        /// <param name="toSend">The destination stream to write to</param>
        /// <param name="emailAddressServer">The object to send</param>
        /// <param name="ch">The connection handler that is delivering the data</param>
        /// <param name="brokers">The interface brokers</param>
        public static void Encode(BinaryWriter toSend, IEmailAddressServer emailAddressServer, ConnectionHandler ch, IInterfaceBrokers brokers)
        {
            // On the wire an interface is only an int stub id. A client sends the id of the proxy
            // it holds, and the server registers or reuses a stub for the local object.
            int stubId;
            if (!ch.IsServer)
            {
                // On the client the value must be a proxy. A local object passed from the client
                // side makes the cast yield null.
                var proxy = emailAddressServer as IProxy;
                stubId = proxy.StubId;
            }
            else
            {
                // GetOrCreateStub reuses an existing stub for the same object, so one instance
                // sent twice keeps a single stub id.
                IStub stub = ch.GetOrCreateStub(emailAddressServer, typeof(IEmailAddressServer), (key, id, handler) => brokers.Aai.MakeEmailAddressServerStub(key, id, handler, brokers, emailAddressServer));
                stubId = stub.Id;
            }
            toSend.Write(stubId);
        }

        /// <summary>Decodes a EmailAddressServer value</summary>
        /// <param name="data">The source stream to read from</param>
        /// <param name="ch">The connection handler that is delivering the data</param>
        /// <param name="brokers">The interface brokers</param>
        /// <returns>The decoded EmailAddressServer value</returns>
        public static IEmailAddressServer Decode(BinaryReader data, ConnectionHandler ch, IInterfaceBrokers brokers)
        {
            IEmailAddressServer emailAddressServer = null;
            // The client side maps the id to a cached or new proxy, and the server side maps it
            // back to the instance behind its stub.
            int stubId = data.ReadInt32();
            if (!ch.IsServer)
            {
                emailAddressServer = ch.GetOrCreateProxy(stubId, (stubId1, handler) => brokers.Aai.MakeEmailAddressServerProxy(stubId1, handler, brokers)) as IEmailAddressServer;
            }
            else
            {
                IStub stub = ch.GetStub(stubId);
                emailAddressServer = brokers.Aai.GetEmailAddressServerInstance(stub);
            }

            return emailAddressServer;
        }
    }

  #endregion

}
