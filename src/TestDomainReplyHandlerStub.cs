/*
 * Dispatches messages from TestDomainReplyHandlerProxy to the local ITestDomainReplyHandler in
 * Instance. Receive skips the module byte and reads the FunctionID. A remove-ref message lowers
 * the reference count by the amount the proxy sent. A Done message has its nine arguments decoded
 * in the proxy's write order before Done is called. Both cases end with an empty reply, and the
 * request stream is freed once it has been fully read.
 */
namespace Ixvera.IFace.Aai
{
    #pragma warning disable
    internal class TestDomainReplyHandlerStub : Ixvera.Proglibs.Ipc2.IStub
    {
        private readonly byte mModuleId;
        private readonly Ixvera.Proglibs.Ipc2.ConnectionHandler mConnection;
        private readonly IInterfaceBrokers mBrokers;
        /// <summary>
        /// Starts at 1. DecreaseReferenceCount asserts that it never goes negative.
        /// </summary>
        private int mReferenceCount = 1;

        internal ITestDomainReplyHandler Instance { get; private set; }
        public int Id { get; private set; }
        /// <summary>
        /// The key the connection supplied when this stub was built.
        /// </summary>
        public object Key { get; private set; }

        internal TestDomainReplyHandlerStub(object key, int id, Ixvera.Proglibs.Ipc2.ConnectionHandler ch, IInterfaceBrokers brokers, ITestDomainReplyHandler instance)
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
            // Discards the module byte so that the function id is read next.
            Ixvera.Proglibs.Ipc2.ByteMarshaller.Decode(data.Reader, ch);
            int methodId = Ixvera.Proglibs.Ipc2.IntMarshaller.Decode(data.Reader, ch);
            FunctionID id = (FunctionID)(methodId);
            switch (id)
            {
                case FunctionID.TESTDOMAINREPLYHANDLER__REMOVE_REF:
                {
                    // The proxy's whole reference count, subtracted in one step.
                    int value = Ixvera.Proglibs.Ipc2.IntMarshaller.Decode(data.Reader, ch);
                    DecreaseReferenceCountLocked(value);
                    // An empty reply acknowledges the release.
                    __result = ch.Allocate(0);
                    ch.Free(data);
                    break;
                }
                case FunctionID.TESTDOMAINREPLYHANDLER_DONE:
                {
                    // The order of these reads must match the proxy's Encode calls exactly.
                    // Swapping any two would misread everything after them.
                    DomainOperationResult authenticationResult = DomainOperationResultMarshaller.Decode(data.Reader, ch);
                    string retrievedDisplayName = Ixvera.Proglibs.Ipc2.StringMarshaller.Decode(data.Reader, ch);
                    int retrievedNofGroupsUserIsMemberOf = Ixvera.Proglibs.Ipc2.IntMarshaller.Decode(data.Reader, ch);
                    string firstGroupUserIsMemberOf = Ixvera.Proglibs.Ipc2.StringMarshaller.Decode(data.Reader, ch);
                    DomainOperationResult getDomainGroupsResult = DomainOperationResultMarshaller.Decode(data.Reader, ch);
                    int retrievedTotalNofDomainGroups = Ixvera.Proglibs.Ipc2.IntMarshaller.Decode(data.Reader, ch);
                    DomainGroup firstDomainGroup = DomainGroupMarshaller.Decode(data.Reader, ch, mBrokers);
                    DomainOperationResult getEmailAddressResult = DomainOperationResultMarshaller.Decode(data.Reader, ch);
                    System.Collections.Generic.List<EmailRecipient> retrievedEmailAddresses = EmailRecipientListMarshaller.Decode(data.Reader, ch, mBrokers);
                    // Every argument is decoded by now, so the stream is freed before the handler
                    // runs.
                    ch.Free(data);
                    Instance.Done(authenticationResult, retrievedDisplayName, retrievedNofGroupsUserIsMemberOf, firstGroupUserIsMemberOf, getDomainGroupsResult, retrievedTotalNofDomainGroups, firstDomainGroup, getEmailAddressResult, retrievedEmailAddresses);
                    int size = 0;
                    __result = ch.Allocate(size);
                    break;
                }
                default:
                    // Any unhandled function id is reported as fatal, and __result stays null.
                    Ixvera.Proglibs.Dus.Dus.Fatal("Unsupported method: "+ methodId, "DUS", @"C:\agent01\_work\5\b\Release_x64\interfaces\InterMediates\aai.ifcodegen\generated\cs2\aai\csharp2\src\TestDomainReplyHandlerStub.cs", 93, "Receive");
                    break;
            }
            return __result;
        }

        public void IncreaseReferenceCount()
        {
            mReferenceCount++;
        }

        /// <summary>
        /// Returns the remaining count. For example, 4 minus 4 leaves 0, and anything below zero
        /// trips the assert.
        /// </summary>
        public int DecreaseReferenceCount(int amount)
        {
            mReferenceCount -= amount;
            Ixvera.Proglibs.Dus.Dus.Assert(mReferenceCount >= 0, "Negative reference count", "DUS", @"C:\agent01\_work\5\b\Release_x64\interfaces\InterMediates\aai.ifcodegen\generated\cs2\aai\csharp2\src\TestDomainReplyHandlerStub.cs", 111, "DecreaseReferenceCount");
            return mReferenceCount;
        }

        /// <summary>
        /// Sends the decrease through the connection with the interface type instead of calling
        /// DecreaseReferenceCount directly.
        /// </summary>
        private void DecreaseReferenceCountLocked(int amount)
        {
            mConnection.DecreaseStubReferenceCount(this, amount, typeof(ITestDomainReplyHandler));
        }
    }
    #pragma warning restore
}
