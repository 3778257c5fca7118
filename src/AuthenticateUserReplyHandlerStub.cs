/*
 * Receives calls sent by an AuthenticateUserReplyHandlerProxy and runs them on the local
 * IAuthenticateUserReplyHandler held in Instance. Receive reads the module byte and the
 * FunctionID, then decodes the arguments in the order the proxy wrote them. It frees the request
 * stream, calls Success or Failed, and answers with an empty reply. A remove-ref message lowers
 * the stub's reference count by the amount the proxy reports, and that decrease goes through the
 * connection rather than straight to the counter.
 */
namespace Ixvera.IFace.Aai
{
    #pragma warning disable
    internal class AuthenticateUserReplyHandlerStub : Ixvera.Proglibs.Ipc2.IStub
    {
        private readonly byte mModuleId;
        private readonly Ixvera.Proglibs.Ipc2.ConnectionHandler mConnection;
        private readonly IInterfaceBrokers mBrokers;
        /// <summary>
        /// Starts at 1. IncreaseReferenceCount raises it and DecreaseReferenceCount lowers it,
        /// asserting that it never goes below zero.
        /// </summary>
        private int mReferenceCount = 1;

        internal IAuthenticateUserReplyHandler Instance { get; private set; }
        public int Id { get; private set; }
        /// <summary>
        /// The key the connection supplied when this stub was built.
        /// </summary>
        public object Key { get; private set; }

        internal AuthenticateUserReplyHandlerStub(object key, int id, Ixvera.Proglibs.Ipc2.ConnectionHandler ch, IInterfaceBrokers brokers, IAuthenticateUserReplyHandler instance)
        {
            mModuleId = ch.GetModuleId("aai");
            Key = key;
            Id = id;
            mConnection = ch;
            mBrokers = brokers;
            Instance = instance;
        }

        /// <summary>
        /// Returns true for every method id.
        /// </summary>
        public bool LogCall(int methodId)
        {
            return true;
        }

        public Ixvera.Proglibs.Ipc2.ByteStream Receive(Ixvera.Proglibs.Ipc2.ByteStream data, Ixvera.Proglibs.Ipc2.ConnectionHandler ch)
        {
            Ixvera.Proglibs.Ipc2.ByteStream __result = null;
            // The module byte is read and discarded only to move the reader on to the function id.
            // Reading starts here, which matches the proxy's layout after its leading stub id.
            Ixvera.Proglibs.Ipc2.ByteMarshaller.Decode(data.Reader, ch);
            int methodId = Ixvera.Proglibs.Ipc2.IntMarshaller.Decode(data.Reader, ch);
            FunctionID id = (FunctionID)(methodId);
            switch (id)
            {
                case FunctionID.AUTHENTICATEUSERREPLYHANDLER__REMOVE_REF:
                {
                    // The proxy's whole reference count, for example 3 if that proxy had been
                    // increased twice.
                    int value = Ixvera.Proglibs.Ipc2.IntMarshaller.Decode(data.Reader, ch);
                    DecreaseReferenceCountLocked(value);
                    // An empty reply acknowledges the release.
                    __result = ch.Allocate(0);
                    ch.Free(data);
                    break;
                }
                case FunctionID.AUTHENTICATEUSERREPLYHANDLER_SUCCESS:
                {
                    string userPrincipalName = Ixvera.Proglibs.Ipc2.StringMarshaller.Decode(data.Reader, ch);
                    string domainName = Ixvera.Proglibs.Ipc2.StringMarshaller.Decode(data.Reader, ch);
                    string userDisplayName = Ixvera.Proglibs.Ipc2.StringMarshaller.Decode(data.Reader, ch);
                    string fullyQualifiedDomainName = Ixvera.Proglibs.Ipc2.StringMarshaller.Decode(data.Reader, ch);
                    System.Collections.Generic.List<string> memberOf = StringListMarshaller.Decode(data.Reader, ch, mBrokers);
                    string emailAddress = Ixvera.Proglibs.Ipc2.StringMarshaller.Decode(data.Reader, ch);
                    // All arguments are already decoded, so the request stream can be freed before
                    // the handler runs.
                    ch.Free(data);
                    Instance.Success(userPrincipalName, domainName, userDisplayName, fullyQualifiedDomainName, memberOf, emailAddress);
                    // The reply is empty because Success returns nothing.
                    int size = 0;
                    __result = ch.Allocate(size);
                    break;
                }
                case FunctionID.AUTHENTICATEUSERREPLYHANDLER_FAILED:
                {
                    string userPrincipalName = Ixvera.Proglibs.Ipc2.StringMarshaller.Decode(data.Reader, ch);
                    string domainName = Ixvera.Proglibs.Ipc2.StringMarshaller.Decode(data.Reader, ch);
                    DomainOperationResult result = DomainOperationResultMarshaller.Decode(data.Reader, ch);
                    ch.Free(data);
                    // Failed is called only after its three arguments are decoded and the request
                    // is freed, the same as Success.
                    Instance.Failed(userPrincipalName, domainName, result);
                    int size = 0;
                    __result = ch.Allocate(size);
                    break;
                }
                default:
                    // Any function id that is not handled above is reported as fatal, and __result
                    // is still null at that point.
                    Ixvera.Proglibs.Dus.Dus.Fatal("Unsupported method: "+ methodId, "DUS", @"C:\agent01\_work\5\b\Release_x64\interfaces\InterMediates\aai.ifcodegen\generated\cs2\aai\csharp2\src\AuthenticateUserReplyHandlerStub.cs", 108, "Receive");
                    break;
            }
            return __result;
        }

        public void IncreaseReferenceCount()
        {
            mReferenceCount++;
        }

        /// <summary>
        /// Subtracts the amount and returns what is left. For example, 3 minus 3 leaves 0, while
        /// subtracting 4 from 3 trips the assert.
        /// </summary>
        public int DecreaseReferenceCount(int amount)
        {
            mReferenceCount -= amount;
            Ixvera.Proglibs.Dus.Dus.Assert(mReferenceCount >= 0, "Negative reference count", "DUS", @"C:\agent01\_work\5\b\Release_x64\interfaces\InterMediates\aai.ifcodegen\generated\cs2\aai\csharp2\src\AuthenticateUserReplyHandlerStub.cs", 126, "DecreaseReferenceCount");
            return mReferenceCount;
        }

        /// <summary>
        /// Goes through the connection instead of calling DecreaseReferenceCount directly, and
        /// passes along the interface type.
        /// </summary>
        private void DecreaseReferenceCountLocked(int amount)
        {
            mConnection.DecreaseStubReferenceCount(this, amount, typeof(IAuthenticateUserReplyHandler));
        }
    }
    #pragma warning restore
}
