/*
 * Receives calls for an exported hotfolder reply handler and runs them on the local Instance.
 * Receive reads the module id and function id, then handles one of two messages. A
 * remove-reference message passes its amount to the connection handler. A Done message decodes the
 * result, frees the request buffer, calls Instance.Done and answers with a zero-length buffer. The
 * stub's reference count starts at 1 and is checked against going negative.
 */
namespace Ixvera.IFace.Aai
{
    // Stub for objects of type HotfolderReplyHandlerI
    internal class HotfolderReplyHandlerStub : Ixvera.Proglibs.Ipc2.IStub
    {
        /// <summary>
        /// References held by remote proxies; DecreaseReferenceCount asserts it stays at zero or
        /// above.
        /// </summary>
        private int mReferenceCount = 1;
        private readonly byte mModuleId;
        private readonly Ixvera.Proglibs.Ipc2.ConnectionHandler mConnection;
        private readonly IInterfaceBrokers mBrokers;

        // Constructor
        internal HotfolderReplyHandlerStub(object key, int id, Ixvera.Proglibs.Ipc2.ConnectionHandler ch, IInterfaceBrokers brokers,
                           IHotfolderReplyHandler instance)
        {
            // Looked up by module name through the connection handler when the stub is built.
            mModuleId = ch.GetModuleId("aai");

            Key = key;
            Id = id;
            mConnection = ch;
            mBrokers = brokers;
            Instance = instance;
        }

        // Local object receiving the dispatched calls
        internal IHotfolderReplyHandler Instance { get; }

        // Id of this stub.
        public int Id { get; }

        // Key identifying the exported object at the sender's side.
        public object Key { get; }

        // Whether calls to the given method should be logged.
        public bool LogCall(int methodId)
        {
            // Logging is requested for every method id.
            return true;
        }

        // Receive and dispatch function calls from the remote process. 
        public Ixvera.Proglibs.Ipc2.ByteStream Receive(Ixvera.Proglibs.Ipc2.ByteStream data, Ixvera.Proglibs.Ipc2.ConnectionHandler ch)
        {
            Ixvera.Proglibs.Ipc2.ByteStream retData = null;

            // Discards the module id byte; the stream must already be past the stub id the proxy
            // wrote first.
            Ixvera.Proglibs.Ipc2.ByteMarshaller.Decode(data.Reader, ch);
            int methodId = Ixvera.Proglibs.Ipc2.IntMarshaller.Decode(data.Reader, ch);
            // A value with no case goes to default, which reports a fatal error and returns null.
            FunctionID functionId = (FunctionID)methodId;

            switch (functionId)
            {
                case FunctionID.HOTFOLDERREPLYHANDLER__REMOVE_REF:
                    {
                        // The whole reference count of the releasing proxy, sent in a single
                        // message.
                        int amount = Ixvera.Proglibs.Ipc2.IntMarshaller.Decode(data.Reader, ch);
                        DecreaseReferenceCountLocked(amount);
                        // Empty reply; the request buffer is freed after its only argument has
                        // been read.
                        retData = ch.Allocate(0);
                        ch.Free(data);
                    }
                    break;
                case FunctionID.HOTFOLDERREPLYHANDLER_DONE:
                    {
                        Ixvera.IFace.Aai.HotfolderResult result = Ixvera.IFace.Aai.HotfolderResultMarshaller.Decode(data.Reader, ch);
                        // Freed once the result is decoded and before the local call, so the
                        // buffer is not held while Done runs.
                        ch.Free(data);
                        Instance.Done(result);
                        int retDataSize = 0;
                        // Done has no return value, so the reply is a zero-length buffer.
                        retData = ch.Allocate(retDataSize);
                    }
                    break;
                default:
                    Ixvera.Proglibs.Dus.Dus.Fatal("Unsupported method: " + methodId, "DUS", "C:\\agent01\\_work\\5\\b\\Release_x64\\interfaces\\InterMediates\\aai.ifcodegen\\generated\\cs2\\aai\\csharp2\\src\\HotfolderReplyHandlerStub.cs", 85, "Receive");
                    break;
            }
            return retData;
        }

        // Increase the reference count for this object.
        public void IncreaseReferenceCount()
        {
            mReferenceCount += 1;
        }

        // Decrease the reference count for this object. Returns the new reference count.
        public int DecreaseReferenceCount(int amount)
        {
            // Example: count 1, amount 1 gives 0, which is returned; amount 2 gives -1 and fails
            // the assertion.
            mReferenceCount -= amount;
            Ixvera.Proglibs.Dus.Dus.Assert(mReferenceCount >= 0, "Negative reference count", "DUS", "C:\\agent01\\_work\\5\\b\\Release_x64\\interfaces\\InterMediates\\aai.ifcodegen\\generated\\cs2\\aai\\csharp2\\src\\HotfolderReplyHandlerStub.cs", 103, "DecreaseReferenceCount");
            return mReferenceCount;
        }

        private void DecreaseReferenceCountLocked(int amount)
        {
            // Routes the decrease through the connection handler with this stub and its interface
            // type, rather than calling DecreaseReferenceCount directly.
            mConnection.DecreaseStubReferenceCount(this, amount, typeof(Ixvera.IFace.Aai.IHotfolderReplyHandler));
        }
    }
}
