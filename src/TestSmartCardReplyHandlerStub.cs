/*
 * Client-side receiver for calls a server proxy makes on a local ITestSmartCardReplyHandler.
 * Receive skips the module id, reads the function id and handles it. REMOVE_REF passes the proxy's
 * count to the connection handler. DONE decodes the result, frees the buffer and calls
 * Instance.Done. Each handled call replies with a zero-length ack, and an unknown id is fatal.
 */
using Ixvera.Proglibs.Ipc2;
using Ixvera.Proglibs.Dus;

namespace Ixvera.IFace.Aai
{
    internal class TestSmartCardReplyHandlerStub : IStub
    {
        private readonly byte mModuleId;
        private readonly ConnectionHandler mConnection;
        private readonly IInterfaceBrokers mBrokers;
        /// <summary>
        /// 1 at creation; proxies lower it by their batched counts.
        /// </summary>
        private int mReferenceCount = 1;

        internal TestSmartCardReplyHandlerStub(object key, int id, ConnectionHandler ch, IInterfaceBrokers brokers, ITestSmartCardReplyHandler instance)
        {
            mModuleId = ch.GetModuleId("aai");
            Key = key;
            Id = id;
            mConnection = ch;
            mBrokers = brokers;
            Instance = instance;
        }

        internal ITestSmartCardReplyHandler Instance { get; }

        public int Id { get; }

        public object Key { get; }

        /// <summary>
        /// True for all method ids.
        /// </summary>
        public bool LogCall(int methodId)
        {
            return true;
        }

        public ByteStream Receive(ByteStream data, ConnectionHandler ch)
        {
            ByteStream ackBuffer = null;

            ByteMarshaller.Decode(data.Reader, ch); /* strip of module id */

            // What remains after the module id is the function id and then its arguments.
            int funcId = IntMarshaller.Decode(data.Reader, ch);
            FunctionID functionId = (FunctionID)funcId;

            switch (functionId)
            {
                case FunctionID.TESTSMARTCARDREPLYHANDLER__REMOVE_REF:
                    {
                        // The count a proxy batched up. For example, 3 lowers a count of 3 to 0.
                        int amount = (int)IntMarshaller.Decode(data.Reader, ch);
                        DecreaseReferenceCountLocked(amount);
                        ackBuffer = ch.Allocate(0);
                        ch.Free(data);
                    }
                    break;

                case FunctionID.TESTSMARTCARDREPLYHANDLER_DONE:
                    {
                        TestSmartCardResult result = TestSmartCardResultMarshaller.Decode(data.Reader, ch, mBrokers);
                        // The request buffer is freed before the user callback runs, once the
                        // result has been decoded.
                        ch.Free(data);
                        Instance.Done(result);
                        int ackBufferSize = 0;
                        ackBuffer = ch.Allocate(ackBufferSize);
                    }
                    break;

                default:
                    // Stops on an unknown function id, and ackBuffer is still null.
                    Proglibs.Dus.Dus.Fatal("Unsupported method: " + funcId, "DUS", "C:\\agent01\\_work\\5\\b\\Release_x64\\interfaces\\InterMediates\\aai.ifcodegen\\generated\\cs2\\aai\\csharp2\\src\\TestSmartCardReplyHandlerStub.cs", 85);
                    break;
            }

            return ackBuffer;
        }

        public void IncreaseReferenceCount()
        {
            mReferenceCount++;
        }

        public int DecreaseReferenceCount(int amount)
        {
            // Subtracts the reported amount, asserts the count stays at or above zero and returns
            // what is left.
            mReferenceCount -= amount;
            Proglibs.Dus.Dus.Assert(mReferenceCount >= 0, "Negative reference count", "DUS", "C:\\agent01\\_work\\5\\b\\Release_x64\\interfaces\\InterMediates\\aai.ifcodegen\\generated\\cs2\\aai\\csharp2\\src\\TestSmartCardReplyHandlerStub.cs", 103);
            return mReferenceCount;
        }

        private void DecreaseReferenceCountLocked(int amount)
        {
            // Hands the decrease to the connection handler along with this stub and the interface
            // type.
            mConnection.DecreaseStubReferenceCount(this, amount, typeof(ITestSmartCardReplyHandler));
        }
    }
}
