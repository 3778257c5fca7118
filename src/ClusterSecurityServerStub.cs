/*
 * Server-side dispatcher that receives requests built by the matching proxy and calls the real
 * cluster security implementation. Receive reads the module byte and the function id, then decodes
 * the arguments in the order the proxy wrote them. It frees the request buffer, calls Instance and
 * encodes the return value into a response buffer sized to match. A remove-reference request
 * instead asks the connection to lower this stub's reference count, and the connection in turn
 * uses DecreaseReferenceCount.
 */
namespace Ixvera.IFace.Aai
{
    using System;
    using Ixvera.Proglibs.Ipc2;
    using Ixvera.Proglibs.Dus;

    internal class ClusterSecurityServerStub : IStub
    {
        /// <summary>
        /// Fetched from the connection by the same module name the proxy uses. Receive reads the
        /// incoming module byte but never compares it with this field.
        /// </summary>
        private readonly byte mModuleId;
        private readonly ConnectionHandler mConnection;
        /// <summary>
        /// Passed only to the marshallers that need brokers, such as those for key material,
        /// cluster info and decrypt results.
        /// </summary>
        private readonly IInterfaceBrokers mBrokers;

        internal ClusterSecurityServerStub(object key, int id, ConnectionHandler ch, IInterfaceBrokers brokers, IClusterSecurityServer instance)
        {
            mModuleId = ch.GetModuleId("aai");
            Key = key;
            Id = id;
            mConnection = ch;
            mBrokers = brokers;
            Instance = instance;
        }

        /// <summary>
        /// The object every forwarded call runs on. It is set once in the constructor.
        /// </summary>
        internal IClusterSecurityServer Instance { get; }
        public int Id { get; }
        public object Key { get; }

        /// <summary>
        /// Every method id is reported as loggable.
        /// </summary>
        public bool LogCall(int methodId)
        {
            return true;
        }

        /// <summary>
        /// Returns the response buffer for the connection to send back. For remove-ref the buffer
        /// is empty, and for an unknown method it stays null after the fatal report.
        /// </summary>
        public ByteStream Receive(ByteStream data, ConnectionHandler ch)
        {
            ByteStream responseData = null;

            // The module byte is read only to move the reader past it. The stub id that leads each
            // proxy request is not read here.
            ByteMarshaller.Decode(data.Reader, ch);
            // The integer is kept alongside the enum value so that the default branch can report
            // the raw number received.
            int methodAsInt = IntMarshaller.Decode(data.Reader, ch);
            FunctionID methodId = (FunctionID)methodAsInt;
            switch (methodId)
            {

              // The amount is the proxy's whole reference count, so a proxy that held 3 references
              // lowers the count by 3 here.
              case FunctionID.CLUSTERSECURITYSERVER__REMOVE_REF:
                int amount = IntMarshaller.Decode(data.Reader, ch);
                // Routed through the connection rather than decremented directly, passing the
                // interface type with the stub.
                DecreaseReferenceCountLocked(amount);
                // A zero-length reply lets the proxy's awaiting Send return.
                responseData = ch.Allocate(0);
                ch.Free(data);
                break;

              case FunctionID.CLUSTERSECURITYSERVER_GET_NAME:
                // No arguments to decode, so the request buffer is freed before the implementation
                // is called.
                ch.Free(data);
                System.String clusterSecurityServerGetnameResult = this.Instance.GetName();
                int clusterSecurityServerGetnamebufferSize = 0;
                clusterSecurityServerGetnamebufferSize += StringMarshaller.SizeOf(clusterSecurityServerGetnameResult);
                responseData = ch.Allocate(clusterSecurityServerGetnamebufferSize);
                StringMarshaller.Encode(responseData.Writer, clusterSecurityServerGetnameResult, ch);
                break;

              case FunctionID.CLUSTERSECURITYSERVER_GET_KEY_MATERIAL:
                ch.Free(data);
                KeyMaterial clusterSecurityServerGetkeymaterialResult = this.Instance.GetKeyMaterial();
                int clusterSecurityServerGetkeymaterialbufferSize = 0;
                clusterSecurityServerGetkeymaterialbufferSize += KeyMaterialMarshaller.SizeOf(clusterSecurityServerGetkeymaterialResult);
                responseData = ch.Allocate(clusterSecurityServerGetkeymaterialbufferSize);
                KeyMaterialMarshaller.Encode(responseData.Writer, clusterSecurityServerGetkeymaterialResult, ch, mBrokers);
                break;

              case FunctionID.CLUSTERSECURITYSERVER_EXPORT_CLUSTER_INFO_FOR_KEY_EXCHANGE:
                // Each argument is decoded before Free(data), because the reader belongs to that
                // buffer. Every case follows this order.
                KeyMaterial clusterSecurityServerExportclusterinfoforkeyexchangeReceiverKeyMaterial = KeyMaterialMarshaller.Decode(data.Reader, ch, mBrokers);
                ch.Free(data);
                ClusterInfoResult clusterSecurityServerExportclusterinfoforkeyexchangeResult = this.Instance.ExportClusterInfoForKeyExchange(clusterSecurityServerExportclusterinfoforkeyexchangeReceiverKeyMaterial);
                int clusterSecurityServerExportclusterinfoforkeyexchangebufferSize = 0;
                clusterSecurityServerExportclusterinfoforkeyexchangebufferSize += ClusterInfoResultMarshaller.SizeOf(clusterSecurityServerExportclusterinfoforkeyexchangeResult);
                // The response buffer is allocated to exactly the size reported for the result and
                // then filled by Encode.
                responseData = ch.Allocate(clusterSecurityServerExportclusterinfoforkeyexchangebufferSize);
                ClusterInfoResultMarshaller.Encode(responseData.Writer, clusterSecurityServerExportclusterinfoforkeyexchangeResult, ch, mBrokers);
                break;

              case FunctionID.CLUSTERSECURITYSERVER_IMPORT_CLUSTER_INFO_FROM_KEY_EXCHANGE:
                // Cluster info is read first and the public key second, mirroring the proxy's
                // write order. Swapping them would misread the stream.
                ClusterInfo clusterSecurityServerImportclusterinfofromkeyexchangeKeyExchange = ClusterInfoMarshaller.Decode(data.Reader, ch, mBrokers);
                System.String clusterSecurityServerImportclusterinfofromkeyexchangeSenderPublicKey = StringMarshaller.Decode(data.Reader, ch);
                ch.Free(data);
                ClusterResult clusterSecurityServerImportclusterinfofromkeyexchangeResult = this.Instance.ImportClusterInfoFromKeyExchange(clusterSecurityServerImportclusterinfofromkeyexchangeKeyExchange, clusterSecurityServerImportclusterinfofromkeyexchangeSenderPublicKey);
                int clusterSecurityServerImportclusterinfofromkeyexchangebufferSize = 0;
                clusterSecurityServerImportclusterinfofromkeyexchangebufferSize += ClusterResultMarshaller.SizeOf(clusterSecurityServerImportclusterinfofromkeyexchangeResult);
                responseData = ch.Allocate(clusterSecurityServerImportclusterinfofromkeyexchangebufferSize);
                ClusterResultMarshaller.Encode(responseData.Writer, clusterSecurityServerImportclusterinfofromkeyexchangeResult, ch);
                break;

              case FunctionID.CLUSTERSECURITYSERVER_GENERATE_NEW_CLUSTER_INFO:
                ch.Free(data);
                ClusterInfo clusterSecurityServerGeneratenewclusterinfoResult = this.Instance.GenerateNewClusterInfo();
                int clusterSecurityServerGeneratenewclusterinfobufferSize = 0;
                clusterSecurityServerGeneratenewclusterinfobufferSize += ClusterInfoMarshaller.SizeOf(clusterSecurityServerGeneratenewclusterinfoResult);
                responseData = ch.Allocate(clusterSecurityServerGeneratenewclusterinfobufferSize);
                ClusterInfoMarshaller.Encode(responseData.Writer, clusterSecurityServerGeneratenewclusterinfoResult, ch, mBrokers);
                break;

              case FunctionID.CLUSTERSECURITYSERVER_IMPORT_CLUSTER_INFO:
                ClusterInfo clusterSecurityServerImportclusterinfoKey = ClusterInfoMarshaller.Decode(data.Reader, ch, mBrokers);
                ch.Free(data);
                ClusterResult clusterSecurityServerImportclusterinfoResult = this.Instance.ImportClusterInfo(clusterSecurityServerImportclusterinfoKey);
                int clusterSecurityServerImportclusterinfobufferSize = 0;
                clusterSecurityServerImportclusterinfobufferSize += ClusterResultMarshaller.SizeOf(clusterSecurityServerImportclusterinfoResult);
                responseData = ch.Allocate(clusterSecurityServerImportclusterinfobufferSize);
                ClusterResultMarshaller.Encode(responseData.Writer, clusterSecurityServerImportclusterinfoResult, ch);
                break;

              case FunctionID.CLUSTERSECURITYSERVER_SIGN_DATA:
                System.String clusterSecurityServerSigndataData = StringMarshaller.Decode(data.Reader, ch);
                ch.Free(data);
                System.String clusterSecurityServerSigndataResult = this.Instance.SignData(clusterSecurityServerSigndataData);
                int clusterSecurityServerSigndatabufferSize = 0;
                clusterSecurityServerSigndatabufferSize += StringMarshaller.SizeOf(clusterSecurityServerSigndataResult);
                responseData = ch.Allocate(clusterSecurityServerSigndatabufferSize);
                StringMarshaller.Encode(responseData.Writer, clusterSecurityServerSigndataResult, ch);
                break;

              case FunctionID.CLUSTERSECURITYSERVER_IS_SIGNATURE_VALID:
                System.String clusterSecurityServerIssignaturevalidData = StringMarshaller.Decode(data.Reader, ch);
                System.String clusterSecurityServerIssignaturevalidExpectedSignature = StringMarshaller.Decode(data.Reader, ch);
                ch.Free(data);
                System.Boolean clusterSecurityServerIssignaturevalidResult = this.Instance.IsSignatureValid(clusterSecurityServerIssignaturevalidData, clusterSecurityServerIssignaturevalidExpectedSignature);
                int clusterSecurityServerIssignaturevalidbufferSize = 0;
                clusterSecurityServerIssignaturevalidbufferSize += BoolMarshaller.SizeOf(clusterSecurityServerIssignaturevalidResult);
                responseData = ch.Allocate(clusterSecurityServerIssignaturevalidbufferSize);
                BoolMarshaller.Encode(responseData.Writer, clusterSecurityServerIssignaturevalidResult, ch);
                break;

              case FunctionID.CLUSTERSECURITYSERVER_ENCRYPT_DATA:
                System.String clusterSecurityServerEncryptdataData = StringMarshaller.Decode(data.Reader, ch);
                System.String clusterSecurityServerEncryptdataDataPurpose = StringMarshaller.Decode(data.Reader, ch);
                // The bool is read last, after both strings, matching the proxy's encoding order
                // for this call.
                System.Boolean clusterSecurityServerEncryptdataCompress = BoolMarshaller.Decode(data.Reader, ch);
                ch.Free(data);
                System.String clusterSecurityServerEncryptdataResult = this.Instance.EncryptData(clusterSecurityServerEncryptdataData, clusterSecurityServerEncryptdataDataPurpose, clusterSecurityServerEncryptdataCompress);
                int clusterSecurityServerEncryptdatabufferSize = 0;
                clusterSecurityServerEncryptdatabufferSize += StringMarshaller.SizeOf(clusterSecurityServerEncryptdataResult);
                responseData = ch.Allocate(clusterSecurityServerEncryptdatabufferSize);
                StringMarshaller.Encode(responseData.Writer, clusterSecurityServerEncryptdataResult, ch);
                break;

              case FunctionID.CLUSTERSECURITYSERVER_DECRYPT_DATA:
                System.String clusterSecurityServerDecryptdataData = StringMarshaller.Decode(data.Reader, ch);
                System.String clusterSecurityServerDecryptdataDataPurpose = StringMarshaller.Decode(data.Reader, ch);
                ch.Free(data);
                DecryptResult clusterSecurityServerDecryptdataResult = this.Instance.DecryptData(clusterSecurityServerDecryptdataData, clusterSecurityServerDecryptdataDataPurpose);
                int clusterSecurityServerDecryptdatabufferSize = 0;
                clusterSecurityServerDecryptdatabufferSize += DecryptResultMarshaller.SizeOf(clusterSecurityServerDecryptdataResult);
                responseData = ch.Allocate(clusterSecurityServerDecryptdatabufferSize);
                DecryptResultMarshaller.Encode(responseData.Writer, clusterSecurityServerDecryptdataResult, ch, mBrokers);
                break;

                // Any function id not listed here is reported as unsupported, including the raw
                // number received.
                default:
                Dus.Fatal("Unsupported method: " + methodAsInt);
                break;
            }

            return responseData;
        }

        /// <summary>
        /// Starts at 1 for the reference that caused the stub to be created.
        /// </summary>
        private int mReferenceCount = 1;

        public void IncreaseReferenceCount()
        {
            ++mReferenceCount;
        }

        /// <summary>
        /// Subtracts the amount and asserts the count has not gone below zero, then returns the
        /// remainder. For example, a count of 3 lowered by 3 returns 0.
        /// </summary>
        public int DecreaseReferenceCount(int amount)
        {
            mReferenceCount -= amount;
            Dus.Assert(mReferenceCount >= 0, "Negative reference count");
            return mReferenceCount;
        }

        /// <summary>
        /// Hands the decrement to the connection, which receives the stub and the interface type.
        /// </summary>
        private void DecreaseReferenceCountLocked(int amount)
        {
            mConnection.DecreaseStubReferenceCount(this, amount, typeof(IClusterSecurityServer));
        }

    }
}
