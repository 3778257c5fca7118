/*
 * Client-side target for calls a server proxy makes on a local ITestNfcCardPinCodeReplyHandler.
 * Receive reads the module id and the function id from each incoming buffer. It then either
 * applies a REMOVE_REF count or decodes a result and forwards it to Instance.Done, replying with a
 * zero-length ack. The reference count starts at 1 and falls by the amounts the proxy reports.
 * Those reductions go through the connection handler, which is given this stub and the interface
 * type.
 */
using Ixvera.Proglibs.Ipc2;
using Ixvera.Proglibs.Dus;

namespace Ixvera.IFace.Aai
{
    internal class TestNfcCardPinCodeReplyHandlerStub : IStub
    {
        private readonly byte mModuleId;
        private readonly ConnectionHandler mConnection;
        private readonly IInterfaceBrokers mBrokers;
        /// <summary>
        /// Starts at 1 for the stub's creation and falls when a proxy reports its released
        /// references.
        /// </summary>
        private int mReferenceCount = 1;

        internal TestNfcCardPinCodeReplyHandlerStub(object key, int id, ConnectionHandler ch, IInterfaceBrokers brokers, ITestNfcCardPinCodeReplyHandler instance)
        {
            mModuleId = ch.GetModuleId("aai");
            Key = key;
            Id = id;
            mConnection = ch;
            mBrokers = brokers;
            Instance = instance;
        }

        internal ITestNfcCardPinCodeReplyHandler Instance { get; }

        public int Id { get; }

        public object Key { get; }

        /// <summary>
        /// Returns true for every method id.
        /// </summary>
        public bool LogCall(int methodId)
        {
            return true;
        }

        public ByteStream Receive(ByteStream data, ConnectionHandler ch)
        {
            ByteStream ackBuffer = null;

            ByteMarshaller.Decode(data.Reader, ch); /* strip of module id */

            // The proxy writes the stub id before the module id, so here only the module id and
            // function id remain ahead of the arguments.
            int funcId = IntMarshaller.Decode(data.Reader, ch);
            FunctionID functionId = (FunctionID)funcId;

            switch (functionId)
            {
                case FunctionID.TESTNFCCARDPINCODEREPLYHANDLER__REMOVE_REF:
                    {
                        // The proxy's whole reference count. For example, 3 takes a count of 3
                        // down to 0.
                        int amount = (int)IntMarshaller.Decode(data.Reader, ch);
                        DecreaseReferenceCountLocked(amount);
                        // The zero-length ack the proxy waits for and then frees.
                        ackBuffer = ch.Allocate(0);
                        ch.Free(data);
                    }
                    break;

                case FunctionID.TESTNFCCARDPINCODEREPLYHANDLER_DONE:
                    {
                        DomainOperationResult result = DomainOperationResultMarshaller.Decode(data.Reader, ch);
                        // The request buffer is freed once the result is decoded, before the
                        // handler's own Done runs.
                        ch.Free(data);
                        Instance.Done(result);
                        int ackBufferSize = 0;
                        ackBuffer = ch.Allocate(ackBufferSize);
                    }
                    break;

                default:
                    // An unknown function id is fatal, and ackBuffer is left null in that case.
                    Proglibs.Dus.Dus.Fatal("Unsupported method: " + funcId, "DUS", "C:\\agent01\\_work\\5\\b\\Release_x64\\interfaces\\InterMediates\\aai.ifcodegen\\generated\\cs2\\aai\\csharp2\\src\\TestNfcCardPinCodeReplyHandlerStub.cs", 85);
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
            // The amount is subtracted at once, and the assert flags a count below zero. The
            // remaining count is returned to the caller.
            mReferenceCount -= amount;
            Proglibs.Dus.Dus.Assert(mReferenceCount >= 0, "Negative reference count", "DUS", "C:\\agent01\\_work\\5\\b\\Release_x64\\interfaces\\InterMediates\\aai.ifcodegen\\generated\\cs2\\aai\\csharp2\\src\\TestNfcCardPinCodeReplyHandlerStub.cs", 103);
            return mReferenceCount;
        }

        private void DecreaseReferenceCountLocked(int amount)
        {
            // Goes through the connection handler with the interface type instead of calling
            // DecreaseReferenceCount directly.
            mConnection.DecreaseStubReferenceCount(this, amount, typeof(ITestNfcCardPinCodeReplyHandler));
        }
    }
}
