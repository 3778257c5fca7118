using Ixvera.Proglibs.Dus;
using System;

namespace Ixvera.IFace.Aai
{
    internal class TestNfcCardPinCodeReplyHandlerProxy : ITestNfcCardPinCodeReplyHandler, Proglibs.Ipc2.IProxy
    {
        /// <summary>
        /// Set by ReleaseReferences so the finalizer skips a second release.
        /// </summary>
        private bool mDisposed = false;
        private Proglibs.Ipc2.ConnectionHandler mConnectionHandler;

        private readonly IInterfaceBrokers mBrokers;
        private byte mModuleId;

        public int StubId { get; }

        private int mReferenceCount = 1;

        internal TestNfcCardPinCodeReplyHandlerProxy(int stubId, Proglibs.Ipc2.ConnectionHandler connectionHandler, IInterfaceBrokers brokers)
        {
            this.StubId = stubId;
            mConnectionHandler = connectionHandler;
            mBrokers = brokers;
            mModuleId = mConnectionHandler.GetModuleId("aai");
        }

        ~TestNfcCardPinCodeReplyHandlerProxy()
        {
            try
            {
                // Exceptions from the release are dropped, since one escaping a finalizer ends the
                // process.
                if (!mDisposed) ReleaseReferences();
            }
            catch (Exception)
            {
            }
        }

        public void ReleaseReferences()
        {
            mDisposed = true;

            // If the connection is gone, the stub is not notified, but the proxy is still removed
            // from the handler.
            if (mConnectionHandler.IsConnected)
            {
                Proglibs.Ipc2.ByteStream sendHeader;
                // 13 bytes: 4 for the stub id, 1 for the module id, 4 for the function id and 4
                // for the count.
                sendHeader = mConnectionHandler.Allocate(4+1+4+4);
                Proglibs.Ipc2.IntMarshaller.Encode(sendHeader.Writer, StubId, mConnectionHandler);
                Proglibs.Ipc2.ByteMarshaller.Encode(sendHeader.Writer, mModuleId, mConnectionHandler);
                Proglibs.Ipc2.IntMarshaller.Encode(sendHeader.Writer, (int)FunctionID.TESTNFCCARDPINCODEREPLYHANDLER__REMOVE_REF, mConnectionHandler);
                // The full count goes in one message. For example, three hand-outs send 3.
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

        public void Done(DomainOperationResult result)
        {
            int size = 4+1+4;
			// Adds the result's encoded size to the 9-byte header.
			size += DomainOperationResultMarshaller.SizeOf(result);

            Proglibs.Ipc2.ByteStream sendHeader = mConnectionHandler.Allocate(size);
			Proglibs.Ipc2.IntMarshaller.Encode(sendHeader.Writer, StubId, mConnectionHandler);
			Proglibs.Ipc2.ByteMarshaller.Encode(sendHeader.Writer, mModuleId, mConnectionHandler);
			Proglibs.Ipc2.IntMarshaller.Encode(sendHeader.Writer, (int)FunctionID.TESTNFCCARDPINCODEREPLYHANDLER_DONE, mConnectionHandler);
			DomainOperationResultMarshaller.Encode(sendHeader.Writer, result, mConnectionHandler);
            Proglibs.Ipc2.ByteStream ackBuffer = mConnectionHandler.Send(sendHeader, true);
            mConnectionHandler.Free(ackBuffer);

            // Holds the proxy alive until the send completes, so its finalizer cannot release the
            // stub mid-call.
            GC.KeepAlive(this);
        }
    }
}
