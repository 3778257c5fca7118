/*
 * Receives calls addressed to an exported domain-groups reply handler and runs them on the local
 * Instance. Receive reads the module id and function id, then handles one of two messages. A
 * remove-reference message passes its amount, with this stub, to the connection handler. A Done
 * message has its result decoded, the request buffer freed and Instance.Done called, and the
 * answer is an empty buffer. The stub's own reference count starts at 1 and is changed by
 * IncreaseReferenceCount and DecreaseReferenceCount.
 */
namespace Ixvera.IFace.Aai
{
    // Stub for objects of type GetDomainGroupsReplyHandlerI
    internal class GetDomainGroupsReplyHandlerStub : Ixvera.Proglibs.Ipc2.IStub
    {
        /// <summary>
        /// Counts references held by remote proxies; DecreaseReferenceCount asserts it never drops
        /// below zero.
        /// </summary>
        private int mReferenceCount = 1;
        private readonly byte mModuleId;
        private readonly Ixvera.Proglibs.Ipc2.ConnectionHandler mConnection;
        private readonly IInterfaceBrokers mBrokers;

        // Constructor
        internal GetDomainGroupsReplyHandlerStub(object key, int id, Ixvera.Proglibs.Ipc2.ConnectionHandler ch, IInterfaceBrokers brokers,
                           IGetDomainGroupsReplyHandler instance)
        {
            mModuleId = ch.GetModuleId("aai");

            Key = key;
            Id = id;
            mConnection = ch;
            mBrokers = brokers;
            Instance = instance;
        }

        // Local object receiving the dispatched calls
        internal IGetDomainGroupsReplyHandler Instance { get; }

        // Id of this stub.
        public int Id { get; }

        // Key identifying the exported object at the sender's side.
        public object Key { get; }

        // Whether calls to the given method should be logged.
        public bool LogCall(int methodId)
        {
            // Every method id, remove-reference included, is reported as loggable.
            return true;
        }

        // Receive and dispatch function calls from the remote process. 
        public Ixvera.Proglibs.Ipc2.ByteStream Receive(Ixvera.Proglibs.Ipc2.ByteStream data, Ixvera.Proglibs.Ipc2.ConnectionHandler ch)
        {
            Ixvera.Proglibs.Ipc2.ByteStream retData = null;

            // The module id byte is read and discarded. The stream must already be past the stub
            // id the proxy wrote first, so this byte comes next.
            Ixvera.Proglibs.Ipc2.ByteMarshaller.Decode(data.Reader, ch);
            int methodId = Ixvera.Proglibs.Ipc2.IntMarshaller.Decode(data.Reader, ch);
            // An id matching no case falls to default, which reports a fatal error and leaves
            // retData null.
            FunctionID functionId = (FunctionID)methodId;

            switch (functionId)
            {
                case FunctionID.GETDOMAINGROUPSREPLYHANDLER__REMOVE_REF:
                    {
                        // The amount is the proxy's whole reference count, sent in one message
                        // when the proxy is released.
                        int amount = Ixvera.Proglibs.Ipc2.IntMarshaller.Decode(data.Reader, ch);
                        DecreaseReferenceCountLocked(amount);
                        // The amount has already been read, so the empty reply can be allocated
                        // and the request buffer freed.
                        retData = ch.Allocate(0);
                        ch.Free(data);
                    }
                    break;
                case FunctionID.GETDOMAINGROUPSREPLYHANDLER_DONE:
                    {
                        Ixvera.IFace.Aai.GetDomainGroupsResult result = Ixvera.IFace.Aai.GetDomainGroupsResultMarshaller.Decode(data.Reader, ch, mBrokers);
                        // The request buffer is freed before the local call, once every argument
                        // has been decoded, so it is not held while Done runs.
                        ch.Free(data);
                        Instance.Done(result);
                        int retDataSize = 0;
                        // Done returns nothing, so the reply is a zero-length buffer.
                        retData = ch.Allocate(retDataSize);
                    }
                    break;
                default:
                    Ixvera.Proglibs.Dus.Dus.Fatal("Unsupported method: " + methodId, "DUS", "C:\\agent01\\_work\\5\\b\\Release_x64\\interfaces\\InterMediates\\aai.ifcodegen\\generated\\cs2\\aai\\csharp2\\src\\GetDomainGroupsReplyHandlerStub.cs", 85, "Receive");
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
            // Example: a count of 3 and an amount of 3 gives 0, which is returned. An amount of 4
            // would give -1 and fail the assertion.
            mReferenceCount -= amount;
            Ixvera.Proglibs.Dus.Dus.Assert(mReferenceCount >= 0, "Negative reference count", "DUS", "C:\\agent01\\_work\\5\\b\\Release_x64\\interfaces\\InterMediates\\aai.ifcodegen\\generated\\cs2\\aai\\csharp2\\src\\GetDomainGroupsReplyHandlerStub.cs", 103, "DecreaseReferenceCount");
            return mReferenceCount;
        }

        private void DecreaseReferenceCountLocked(int amount)
        {
            // The decrease is routed through the connection handler with this stub and its
            // interface type, rather than calling DecreaseReferenceCount directly.
            mConnection.DecreaseStubReferenceCount(this, amount, typeof(Ixvera.IFace.Aai.IGetDomainGroupsReplyHandler));
        }
    }
}
