/*
 * Dispatches messages from EditDomainReplyHandlerProxy to the local IEditDomainReplyHandler in
 * Instance. Receive skips the module byte and reads the FunctionID. For a remove-ref message it
 * lowers the reference count by the amount the proxy sent. For a Done message it decodes an
 * EditDomainResult and calls Done. Both cases return an empty reply.
 */
namespace Ixvera.IFace.Aai
{
    #pragma warning disable
    internal class EditDomainReplyHandlerStub : Ixvera.Proglibs.Ipc2.IStub
    {
        private readonly byte mModuleId;
        private readonly Ixvera.Proglibs.Ipc2.ConnectionHandler mConnection;
        private readonly IInterfaceBrokers mBrokers;
        /// <summary>
        /// Starts at 1. DecreaseReferenceCount asserts that it stays at zero or above.
        /// </summary>
        private int mReferenceCount = 1;

        internal IEditDomainReplyHandler Instance { get; private set; }
        public int Id { get; private set; }
        /// <summary>
        /// The key the connection supplied when this stub was built.
        /// </summary>
        public object Key { get; private set; }

        internal EditDomainReplyHandlerStub(object key, int id, Ixvera.Proglibs.Ipc2.ConnectionHandler ch, IInterfaceBrokers brokers, IEditDomainReplyHandler instance)
        {
            mModuleId = ch.GetModuleId("aai");
            Key = key;
            Id = id;
            mConnection = ch;
            mBrokers = brokers;
            Instance = instance;
        }

        /// <summary>
        /// Returns true whatever the method id.
        /// </summary>
        public bool LogCall(int methodId)
        {
            return true;
        }

        public Ixvera.Proglibs.Ipc2.ByteStream Receive(Ixvera.Proglibs.Ipc2.ByteStream data, Ixvera.Proglibs.Ipc2.ConnectionHandler ch)
        {
            Ixvera.Proglibs.Ipc2.ByteStream __result = null;
            // Discards the module byte so that the next read is the function id.
            Ixvera.Proglibs.Ipc2.ByteMarshaller.Decode(data.Reader, ch);
            int methodId = Ixvera.Proglibs.Ipc2.IntMarshaller.Decode(data.Reader, ch);
            FunctionID id = (FunctionID)(methodId);
            switch (id)
            {
                case FunctionID.EDITDOMAINREPLYHANDLER__REMOVE_REF:
                {
                    // The amount to subtract, as sent by the proxy's ReleaseReferences.
                    int value = Ixvera.Proglibs.Ipc2.IntMarshaller.Decode(data.Reader, ch);
                    DecreaseReferenceCountLocked(value);
                    __result = ch.Allocate(0);
                    // The request is freed only after the count has been read from it.
                    ch.Free(data);
                    break;
                }
                case FunctionID.EDITDOMAINREPLYHANDLER_DONE:
                {
                    EditDomainResult result = EditDomainResultMarshaller.Decode(data.Reader, ch);
                    // Freed before Done runs, because the result has already been decoded.
                    ch.Free(data);
                    Instance.Done(result);
                    // An empty reply, since Done returns nothing.
                    int size = 0;
                    __result = ch.Allocate(size);
                    break;
                }
                default:
                    // Any other function id is reported as fatal, leaving __result null.
                    Ixvera.Proglibs.Dus.Dus.Fatal("Unsupported method: "+ methodId, "DUS", @"C:\agent01\_work\5\b\Release_x64\interfaces\InterMediates\aai.ifcodegen\generated\cs2\aai\csharp2\src\EditDomainReplyHandlerStub.cs", 85, "Receive");
                    break;
            }
            return __result;
        }

        public void IncreaseReferenceCount()
        {
            mReferenceCount++;
        }

        /// <summary>
        /// Returns the remaining count. For example, 2 minus 2 leaves 0, and a negative result
        /// trips the assert.
        /// </summary>
        public int DecreaseReferenceCount(int amount)
        {
            mReferenceCount -= amount;
            Ixvera.Proglibs.Dus.Dus.Assert(mReferenceCount >= 0, "Negative reference count", "DUS", @"C:\agent01\_work\5\b\Release_x64\interfaces\InterMediates\aai.ifcodegen\generated\cs2\aai\csharp2\src\EditDomainReplyHandlerStub.cs", 103, "DecreaseReferenceCount");
            return mReferenceCount;
        }

        /// <summary>
        /// Routes the decrease through the connection along with the interface type.
        /// </summary>
        private void DecreaseReferenceCountLocked(int amount)
        {
            mConnection.DecreaseStubReferenceCount(this, amount, typeof(IEditDomainReplyHandler));
        }
    }
    #pragma warning restore
}
