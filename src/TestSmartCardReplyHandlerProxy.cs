using Ixvera.Proglibs.Dus;
using System;

namespace Ixvera.IFace.Aai
{
    internal class TestSmartCardReplyHandlerProxy : ITestSmartCardReplyHandler, Proglibs.Ipc2.IProxy
    {
        private bool mDisposed = false;
        private Proglibs.Ipc2.ConnectionHandler mConnectionHandler;

        private readonly IInterfaceBrokers mBrokers;
        private byte mModuleId;

        public int StubId { get; }

        /// <summary>
        /// Sent whole at release. For example, a count of 4 makes the stub subtract 4.
        /// </summary>
        private int mReferenceCount = 1;

        internal TestSmartCardReplyHandlerProxy(int stubId, Proglibs.Ipc2.ConnectionHandler connectionHandler, IInterfaceBrokers brokers)
        {
            this.StubId = stubId;
            mConnectionHandler = connectionHandler;
            mBrokers = brokers;
            mModuleId = mConnectionHandler.GetModuleId("aai");
        }

        ~TestSmartCardReplyHandlerProxy()
        {
            try
            {
                // Any error is swallowed, since an exception from a finalizer ends the process.
                if (!mDisposed) ReleaseReferences();
            }
            catch (Exception)
            {
            }
        }

        public void ReleaseReferences()
        {
            mDisposed = true;

            // With no connection the stub cannot be told, but the local proxy entry is still
            // dropped.
            if (mConnectionHandler.IsConnected)
            {
                Proglibs.Ipc2.ByteStream sendHeader;
                // 4 + 1 + 4 bytes of header and 4 for the count, 13 in total.
                sendHeader = mConnectionHandler.Allocate(4+1+4+4);
                Proglibs.Ipc2.IntMarshaller.Encode(sendHeader.Writer, StubId, mConnectionHandler);
                Proglibs.Ipc2.ByteMarshaller.Encode(sendHeader.Writer, mModuleId, mConnectionHandler);
                Proglibs.Ipc2.IntMarshaller.Encode(sendHeader.Writer, (int)FunctionID.TESTSMARTCARDREPLYHANDLER__REMOVE_REF, mConnectionHandler);
                Proglibs.Ipc2.IntMarshaller.Encode(sendHeader.Writer, mReferenceCount, mConnectionHandler);
                Proglibs.Ipc2.ByteStream ackBuffer = mConnectionHandler.Send(sendHeader, true);
                mConnectionHandler.Free(ackBuffer);
            }

            mConnectionHandler.RemoveProxy(StubId);
        }

        public void IncreaseReferenceCount()
        {
            lock (this)
            {
                mReferenceCount++;
            }
        }

        public void Done(TestSmartCardResult result)
        {
            int size = 4+1+4;
			// The result's encoded size is added to the 9-byte header.
			size += TestSmartCardResultMarshaller.SizeOf(result);

            Proglibs.Ipc2.ByteStream sendHeader = mConnectionHandler.Allocate(size);
			Proglibs.Ipc2.IntMarshaller.Encode(sendHeader.Writer, StubId, mConnectionHandler);
			Proglibs.Ipc2.ByteMarshaller.Encode(sendHeader.Writer, mModuleId, mConnectionHandler);
			Proglibs.Ipc2.IntMarshaller.Encode(sendHeader.Writer, (int)FunctionID.TESTSMARTCARDREPLYHANDLER_DONE, mConnectionHandler);
			TestSmartCardResultMarshaller.Encode(sendHeader.Writer, result, mConnectionHandler, mBrokers);
            Proglibs.Ipc2.ByteStream ackBuffer = mConnectionHandler.Send(sendHeader, true);
            mConnectionHandler.Free(ackBuffer);

            // Keeps the proxy reachable through the send, so the finalizer cannot release the stub
            // mid-call.
            GC.KeepAlive(this);
        }
    }
}
