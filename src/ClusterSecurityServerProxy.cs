/*
 * Client-side forwarding for a cluster security service whose calls are served by a matching stub
 * over a ConnectionHandler. Every public method builds one request: the stub id, the module id, a
 * function id and then the arguments, each encoded in parameter order. It sends the request, waits
 * for the reply and decodes the return value with the marshaller for its type. The proxy also
 * tracks how many references it stands for. ReleaseReferences sends that count back in a single
 * remove-reference request and unregisters the proxy, either when called directly or from the
 * finalizer.
 */
namespace Ixvera.IFace.Aai
{
    using System;
    using Ixvera.Proglibs.Ipc2;
    using Ixvera.Proglibs.Dus;

    internal class ClusterSecurityServerProxy : IClusterSecurityServer, IProxy
    {
        /// <summary>
        /// Set at the start of ReleaseReferences so that the finalizer skips the release once it
        /// has already happened.
        /// </summary>
        private bool mDisposed = false;
        /// <summary>
        /// Carries every request, hands out and frees buffers, and holds the proxy registration
        /// that ReleaseReferences removes.
        /// </summary>
        private ConnectionHandler mConnectionHandler;
        /// <summary>
        /// Passed only to the marshallers that take brokers (key material, cluster info and decrypt
        /// results), never to the string, bool or int marshallers.
        /// </summary>
        private readonly IInterfaceBrokers mBrokers;
        /// <summary>
        /// Looked up once from the connection and written as the single byte after the stub id in
        /// every request.
        /// </summary>
        private byte mModuleId;
        /// <summary>
        /// Number of references this one proxy stands for: it starts at 1 and rises with each
        /// IncreaseReferenceCount. The whole count is returned to the stub in one message, so three
        /// hand-outs cost one remove-ref carrying 3 rather than three messages.
        /// </summary>
        private int mReferenceCount = 1;

        /// <summary>
        /// Identifies the remote stub; it is the first int of every request, so the receiving side
        /// can route the call before the stub reads the rest.
        /// </summary>
        public int StubId { get; }

        internal ClusterSecurityServerProxy(int stubId, ConnectionHandler connectionHandler, IInterfaceBrokers brokers)
        {
            StubId = stubId;
            mConnectionHandler = connectionHandler;
            mBrokers = brokers;
            // Needs mConnectionHandler already assigned, which is why it comes after the field
            // assignments.
            mModuleId = mConnectionHandler.GetModuleId("aai");
        }

        /// <summary>
        /// Releases the remote references if the owner never called ReleaseReferences. Any
        /// exception is swallowed because the finalizer thread must not throw.
        /// </summary>
        ~ClusterSecurityServerProxy()
        {
          try
          {
            if (!mDisposed)
            {
              this.ReleaseReferences();
            }
          }
          catch (System.Exception)
          {
          }
        }

        /// <summary>
        /// The remove-ref request is sent only while the connection is up, but RemoveProxy runs in
        /// either case, so the local registration is dropped even when the remote side is
        /// unreachable.
        /// </summary>
        public void ReleaseReferences()
        {
            mDisposed = true;

            if (mConnectionHandler.IsConnected)
            {
                // Fixed size of 13 bytes: 4 for the stub id, 1 for the module id, 4 for the
                // function id and 4 for the count.
                ByteStream requestData = mConnectionHandler.Allocate(sizeof(int) + sizeof(byte) + sizeof(int) + sizeof(int));
                IntMarshaller.Encode(requestData.Writer, StubId, mConnectionHandler);
                ByteMarshaller.Encode(requestData.Writer, mModuleId, mConnectionHandler);
                IntMarshaller.Encode(requestData.Writer, (int)FunctionID.CLUSTERSECURITYSERVER__REMOVE_REF, mConnectionHandler);
                // Sends the accumulated count, not 1, so the stub subtracts every reference this
                // proxy held in a single step.
                IntMarshaller.Encode(requestData.Writer, mReferenceCount, mConnectionHandler);
                // Blocks until the stub replies with its empty response. The reply is freed
                // straight away because there is nothing in it to read.
                ByteStream reply = mConnectionHandler.Send(requestData, awaitResponse: true);
                mConnectionHandler.Free(reply);
            }

            mConnectionHandler.RemoveProxy(StubId);
        }

        /// <summary>
        /// Locked against concurrent increments from different threads that obtain the same proxy.
        /// </summary>
        public void IncreaseReferenceCount()
        {
            lock (this)
            {
                ++mReferenceCount;
            }
        }

        /// <summary>
        /// Every remote method follows the same pattern: size, allocate, encode header and
        /// arguments, send and wait, check the reply, decode, free, keep alive. The header alone is
        /// 4 + 1 + 4 = 9 bytes, and a call with no arguments sends just that.
        /// </summary>
        public System.String GetName()
        {
          int clusterSecurityServerGetName__RequestSize = sizeof(int) + sizeof(byte) + sizeof(int);
          var __requestData = mConnectionHandler.Allocate(clusterSecurityServerGetName__RequestSize);
          IntMarshaller.Encode(__requestData.Writer, StubId, mConnectionHandler);
          ByteMarshaller.Encode(__requestData.Writer, mModuleId, mConnectionHandler);
          IntMarshaller.Encode(__requestData.Writer, (int)FunctionID.CLUSTERSECURITYSERVER_GET_NAME, mConnectionHandler);
          // A null reply means the connection was lost mid-call, and the assertion below reports
          // it because a return value is required.
          ByteStream __responseData = mConnectionHandler.Send(__requestData, awaitResponse: true);
          Dus.Assert(__responseData != null, "The connection was lost unexpectedly during method call but 'ClusterSecurityServer.GetName' has a return value or out params!");
          System.String __result;
          // Reads the return value from the reply. The reply buffer must not be freed until
          // decoding has finished.
          __result = StringMarshaller.Decode(__responseData.Reader, mConnectionHandler);
          mConnectionHandler.Free(__responseData);
          // Keeps the proxy reachable until the call returns, so the finalizer cannot run
          // ReleaseReferences and remove the stub reference while a request is still in flight.
          GC.KeepAlive(this);
          return __result;
        }

        /// <summary>
        /// No arguments, so the request is the bare 9-byte header. The result is decoded with the
        /// brokers because its marshaller may resolve nested interface references.
        /// </summary>
        public KeyMaterial GetKeyMaterial()
        {
          int clusterSecurityServerGetKeyMaterial__RequestSize = sizeof(int) + sizeof(byte) + sizeof(int);
          var __requestData = mConnectionHandler.Allocate(clusterSecurityServerGetKeyMaterial__RequestSize);
          IntMarshaller.Encode(__requestData.Writer, StubId, mConnectionHandler);
          ByteMarshaller.Encode(__requestData.Writer, mModuleId, mConnectionHandler);
          IntMarshaller.Encode(__requestData.Writer, (int)FunctionID.CLUSTERSECURITYSERVER_GET_KEY_MATERIAL, mConnectionHandler);
          ByteStream __responseData = mConnectionHandler.Send(__requestData, awaitResponse: true);
          Dus.Assert(__responseData != null, "The connection was lost unexpectedly during method call but 'ClusterSecurityServer.GetKeyMaterial' has a return value or out params!");
          KeyMaterial __result;
          __result = KeyMaterialMarshaller.Decode(__responseData.Reader, mConnectionHandler, mBrokers);
          mConnectionHandler.Free(__responseData);
          GC.KeepAlive(this);
          return __result;
        }

        /// <summary>
        /// The request size is the header plus whatever KeyMaterialMarshaller reports for the
        /// argument. The size must be computed before allocating, because the buffer is sized
        /// exactly to the encoded payload.
        /// </summary>
        public ClusterInfoResult ExportClusterInfoForKeyExchange(KeyMaterial receiverKeyMaterial /* [In] */)
        {
          int clusterSecurityServerExportClusterInfoForKeyExchange__RequestSize = sizeof(int) + sizeof(byte) + sizeof(int);
          clusterSecurityServerExportClusterInfoForKeyExchange__RequestSize += KeyMaterialMarshaller.SizeOf(receiverKeyMaterial);
          var __requestData = mConnectionHandler.Allocate(clusterSecurityServerExportClusterInfoForKeyExchange__RequestSize);
          IntMarshaller.Encode(__requestData.Writer, StubId, mConnectionHandler);
          ByteMarshaller.Encode(__requestData.Writer, mModuleId, mConnectionHandler);
          IntMarshaller.Encode(__requestData.Writer, (int)FunctionID.CLUSTERSECURITYSERVER_EXPORT_CLUSTER_INFO_FOR_KEY_EXCHANGE, mConnectionHandler);
          // The argument is written after the function id, which is the order the stub decodes it
          // in.
          KeyMaterialMarshaller.Encode(__requestData.Writer, receiverKeyMaterial, mConnectionHandler, mBrokers);
          ByteStream __responseData = mConnectionHandler.Send(__requestData, awaitResponse: true);
          Dus.Assert(__responseData != null, "The connection was lost unexpectedly during method call but 'ClusterSecurityServer.ExportClusterInfoForKeyExchange' has a return value or out params!");
          ClusterInfoResult __result;
          __result = ClusterInfoResultMarshaller.Decode(__responseData.Reader, mConnectionHandler, mBrokers);
          mConnectionHandler.Free(__responseData);
          GC.KeepAlive(this);
          return __result;
        }

        /// <summary>
        /// Two arguments are appended in parameter order, cluster info first and then the sender
        /// public key, and the stub must read them in that same order.
        /// </summary>
        public ClusterResult ImportClusterInfoFromKeyExchange(ClusterInfo keyExchange /* [In] */, System.String senderPublicKey /* [In] */)
        {
          int clusterSecurityServerImportClusterInfoFromKeyExchange__RequestSize = sizeof(int) + sizeof(byte) + sizeof(int);
          // Each argument's marshalled size is added to the 9-byte header. For example, a 20-byte
          // cluster info and a 30-byte key give 59 bytes.
          clusterSecurityServerImportClusterInfoFromKeyExchange__RequestSize += ClusterInfoMarshaller.SizeOf(keyExchange);
          clusterSecurityServerImportClusterInfoFromKeyExchange__RequestSize += StringMarshaller.SizeOf(senderPublicKey);
          var __requestData = mConnectionHandler.Allocate(clusterSecurityServerImportClusterInfoFromKeyExchange__RequestSize);
          IntMarshaller.Encode(__requestData.Writer, StubId, mConnectionHandler);
          ByteMarshaller.Encode(__requestData.Writer, mModuleId, mConnectionHandler);
          IntMarshaller.Encode(__requestData.Writer, (int)FunctionID.CLUSTERSECURITYSERVER_IMPORT_CLUSTER_INFO_FROM_KEY_EXCHANGE, mConnectionHandler);
          ClusterInfoMarshaller.Encode(__requestData.Writer, keyExchange, mConnectionHandler, mBrokers);
          StringMarshaller.Encode(__requestData.Writer, senderPublicKey, mConnectionHandler);
          ByteStream __responseData = mConnectionHandler.Send(__requestData, awaitResponse: true);
          Dus.Assert(__responseData != null, "The connection was lost unexpectedly during method call but 'ClusterSecurityServer.ImportClusterInfoFromKeyExchange' has a return value or out params!");
          ClusterResult __result;
          __result = ClusterResultMarshaller.Decode(__responseData.Reader, mConnectionHandler);
          mConnectionHandler.Free(__responseData);
          GC.KeepAlive(this);
          return __result;
        }

        /// <summary>
        /// Bare-header request; the returned cluster info is decoded with the brokers.
        /// </summary>
        public ClusterInfo GenerateNewClusterInfo()
        {
          int clusterSecurityServerGenerateNewClusterInfo__RequestSize = sizeof(int) + sizeof(byte) + sizeof(int);
          var __requestData = mConnectionHandler.Allocate(clusterSecurityServerGenerateNewClusterInfo__RequestSize);
          IntMarshaller.Encode(__requestData.Writer, StubId, mConnectionHandler);
          ByteMarshaller.Encode(__requestData.Writer, mModuleId, mConnectionHandler);
          IntMarshaller.Encode(__requestData.Writer, (int)FunctionID.CLUSTERSECURITYSERVER_GENERATE_NEW_CLUSTER_INFO, mConnectionHandler);
          ByteStream __responseData = mConnectionHandler.Send(__requestData, awaitResponse: true);
          Dus.Assert(__responseData != null, "The connection was lost unexpectedly during method call but 'ClusterSecurityServer.GenerateNewClusterInfo' has a return value or out params!");
          ClusterInfo __result;
          __result = ClusterInfoMarshaller.Decode(__responseData.Reader, mConnectionHandler, mBrokers);
          mConnectionHandler.Free(__responseData);
          GC.KeepAlive(this);
          return __result;
        }

        /// <summary>
        /// One cluster info argument after the header. The outcome comes back as a ClusterResult
        /// decoded without brokers.
        /// </summary>
        public ClusterResult ImportClusterInfo(ClusterInfo key /* [In] */)
        {
          int clusterSecurityServerImportClusterInfo__RequestSize = sizeof(int) + sizeof(byte) + sizeof(int);
          clusterSecurityServerImportClusterInfo__RequestSize += ClusterInfoMarshaller.SizeOf(key);
          var __requestData = mConnectionHandler.Allocate(clusterSecurityServerImportClusterInfo__RequestSize);
          IntMarshaller.Encode(__requestData.Writer, StubId, mConnectionHandler);
          ByteMarshaller.Encode(__requestData.Writer, mModuleId, mConnectionHandler);
          IntMarshaller.Encode(__requestData.Writer, (int)FunctionID.CLUSTERSECURITYSERVER_IMPORT_CLUSTER_INFO, mConnectionHandler);
          ClusterInfoMarshaller.Encode(__requestData.Writer, key, mConnectionHandler, mBrokers);
          ByteStream __responseData = mConnectionHandler.Send(__requestData, awaitResponse: true);
          Dus.Assert(__responseData != null, "The connection was lost unexpectedly during method call but 'ClusterSecurityServer.ImportClusterInfo' has a return value or out params!");
          ClusterResult __result;
          __result = ClusterResultMarshaller.Decode(__responseData.Reader, mConnectionHandler);
          mConnectionHandler.Free(__responseData);
          GC.KeepAlive(this);
          return __result;
        }

        /// <summary>
        /// The string argument is sized and encoded with StringMarshaller, and the signed string is
        /// decoded from the reply.
        /// </summary>
        public System.String SignData(System.String data /* [In] */)
        {
          int clusterSecurityServerSignData__RequestSize = sizeof(int) + sizeof(byte) + sizeof(int);
          clusterSecurityServerSignData__RequestSize += StringMarshaller.SizeOf(data);
          var __requestData = mConnectionHandler.Allocate(clusterSecurityServerSignData__RequestSize);
          IntMarshaller.Encode(__requestData.Writer, StubId, mConnectionHandler);
          ByteMarshaller.Encode(__requestData.Writer, mModuleId, mConnectionHandler);
          IntMarshaller.Encode(__requestData.Writer, (int)FunctionID.CLUSTERSECURITYSERVER_SIGN_DATA, mConnectionHandler);
          StringMarshaller.Encode(__requestData.Writer, data, mConnectionHandler);
          ByteStream __responseData = mConnectionHandler.Send(__requestData, awaitResponse: true);
          Dus.Assert(__responseData != null, "The connection was lost unexpectedly during method call but 'ClusterSecurityServer.SignData' has a return value or out params!");
          System.String __result;
          __result = StringMarshaller.Decode(__responseData.Reader, mConnectionHandler);
          mConnectionHandler.Free(__responseData);
          GC.KeepAlive(this);
          return __result;
        }

        /// <summary>
        /// The data and the expected signature travel as two strings in that order. The reply
        /// carries only a boolean.
        /// </summary>
        public System.Boolean IsSignatureValid(System.String data /* [In] */, System.String expectedSignature /* [In] */)
        {
          int clusterSecurityServerIsSignatureValid__RequestSize = sizeof(int) + sizeof(byte) + sizeof(int);
          clusterSecurityServerIsSignatureValid__RequestSize += StringMarshaller.SizeOf(data);
          clusterSecurityServerIsSignatureValid__RequestSize += StringMarshaller.SizeOf(expectedSignature);
          var __requestData = mConnectionHandler.Allocate(clusterSecurityServerIsSignatureValid__RequestSize);
          IntMarshaller.Encode(__requestData.Writer, StubId, mConnectionHandler);
          ByteMarshaller.Encode(__requestData.Writer, mModuleId, mConnectionHandler);
          IntMarshaller.Encode(__requestData.Writer, (int)FunctionID.CLUSTERSECURITYSERVER_IS_SIGNATURE_VALID, mConnectionHandler);
          StringMarshaller.Encode(__requestData.Writer, data, mConnectionHandler);
          StringMarshaller.Encode(__requestData.Writer, expectedSignature, mConnectionHandler);
          ByteStream __responseData = mConnectionHandler.Send(__requestData, awaitResponse: true);
          Dus.Assert(__responseData != null, "The connection was lost unexpectedly during method call but 'ClusterSecurityServer.IsSignatureValid' has a return value or out params!");
          System.Boolean __result;
          __result = BoolMarshaller.Decode(__responseData.Reader, mConnectionHandler);
          mConnectionHandler.Free(__responseData);
          GC.KeepAlive(this);
          return __result;
        }

        /// <summary>
        /// The three arguments are encoded as string, string and bool, which matches the order the
        /// stub's decrypt-side counterpart expects for this function id.
        /// </summary>
        public System.String EncryptData(System.String data /* [In] */, System.String dataPurpose /* [In] */, System.Boolean compress /* [In] */)
        {
          int clusterSecurityServerEncryptData__RequestSize = sizeof(int) + sizeof(byte) + sizeof(int);
          clusterSecurityServerEncryptData__RequestSize += StringMarshaller.SizeOf(data);
          clusterSecurityServerEncryptData__RequestSize += StringMarshaller.SizeOf(dataPurpose);
          // The flag's size comes from BoolMarshaller rather than a literal, so the allocation
          // always matches what its Encode writes.
          clusterSecurityServerEncryptData__RequestSize += BoolMarshaller.SizeOf(compress);
          var __requestData = mConnectionHandler.Allocate(clusterSecurityServerEncryptData__RequestSize);
          IntMarshaller.Encode(__requestData.Writer, StubId, mConnectionHandler);
          ByteMarshaller.Encode(__requestData.Writer, mModuleId, mConnectionHandler);
          IntMarshaller.Encode(__requestData.Writer, (int)FunctionID.CLUSTERSECURITYSERVER_ENCRYPT_DATA, mConnectionHandler);
          StringMarshaller.Encode(__requestData.Writer, data, mConnectionHandler);
          StringMarshaller.Encode(__requestData.Writer, dataPurpose, mConnectionHandler);
          BoolMarshaller.Encode(__requestData.Writer, compress, mConnectionHandler);
          ByteStream __responseData = mConnectionHandler.Send(__requestData, awaitResponse: true);
          Dus.Assert(__responseData != null, "The connection was lost unexpectedly during method call but 'ClusterSecurityServer.EncryptData' has a return value or out params!");
          System.String __result;
          __result = StringMarshaller.Decode(__responseData.Reader, mConnectionHandler);
          mConnectionHandler.Free(__responseData);
          GC.KeepAlive(this);
          return __result;
        }

        /// <summary>
        /// The data and its purpose are sent as two strings. The reply is a DecryptResult decoded
        /// with the brokers.
        /// </summary>
        public DecryptResult DecryptData(System.String data /* [In] */, System.String dataPurpose /* [In] */)
        {
          int clusterSecurityServerDecryptData__RequestSize = sizeof(int) + sizeof(byte) + sizeof(int);
          clusterSecurityServerDecryptData__RequestSize += StringMarshaller.SizeOf(data);
          clusterSecurityServerDecryptData__RequestSize += StringMarshaller.SizeOf(dataPurpose);
          var __requestData = mConnectionHandler.Allocate(clusterSecurityServerDecryptData__RequestSize);
          IntMarshaller.Encode(__requestData.Writer, StubId, mConnectionHandler);
          ByteMarshaller.Encode(__requestData.Writer, mModuleId, mConnectionHandler);
          IntMarshaller.Encode(__requestData.Writer, (int)FunctionID.CLUSTERSECURITYSERVER_DECRYPT_DATA, mConnectionHandler);
          StringMarshaller.Encode(__requestData.Writer, data, mConnectionHandler);
          StringMarshaller.Encode(__requestData.Writer, dataPurpose, mConnectionHandler);
          ByteStream __responseData = mConnectionHandler.Send(__requestData, awaitResponse: true);
          Dus.Assert(__responseData != null, "The connection was lost unexpectedly during method call but 'ClusterSecurityServer.DecryptData' has a return value or out params!");
          DecryptResult __result;
          __result = DecryptResultMarshaller.Decode(__responseData.Reader, mConnectionHandler, mBrokers);
          mConnectionHandler.Free(__responseData);
          GC.KeepAlive(this);
          return __result;
        }

  }
}
