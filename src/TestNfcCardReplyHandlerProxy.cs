using Ixvera.Proglibs.Dus;
using System;
using System.Collections.Generic;

namespace Ixvera.IFace.Aai
{
    internal class TestNfcCardReplyHandlerProxy : ITestNfcCardReplyHandler, Proglibs.Ipc2.IProxy
    {
        private bool mDisposed = false;
        private Proglibs.Ipc2.ConnectionHandler mConnectionHandler;

        private readonly IInterfaceBrokers mBrokers;
        private byte mModuleId;

        public int StubId { get; }

        /// <summary>
        /// Batches references. For example, one creation plus one increase sends 2 at release.
        /// </summary>
        private int mReferenceCount = 1;

        internal TestNfcCardReplyHandlerProxy(int stubId, Proglibs.Ipc2.ConnectionHandler connectionHandler, IInterfaceBrokers brokers)
        {
            this.StubId = stubId;
            mConnectionHandler = connectionHandler;
            mBrokers = brokers;
            mModuleId = mConnectionHandler.GetModuleId("aai");
        }

        ~TestNfcCardReplyHandlerProxy()
        {
            try
            {
                // Only runs when ReleaseReferences was not already called, and it swallows errors
                // so none leave the finalizer.
                if (!mDisposed) ReleaseReferences();
            }
            catch (Exception)
            {
            }
        }

        public void ReleaseReferences()
        {
            mDisposed = true;

            // A closed connection skips the message but still unregisters the proxy.
            if (mConnectionHandler.IsConnected)
            {
                Proglibs.Ipc2.ByteStream sendHeader;
                // A 9-byte header plus a 4-byte count.
                sendHeader = mConnectionHandler.Allocate(4+1+4+4);
                Proglibs.Ipc2.IntMarshaller.Encode(sendHeader.Writer, StubId, mConnectionHandler);
                Proglibs.Ipc2.ByteMarshaller.Encode(sendHeader.Writer, mModuleId, mConnectionHandler);
                Proglibs.Ipc2.IntMarshaller.Encode(sendHeader.Writer, (int)FunctionID.TESTNFCCARDREPLYHANDLER__REMOVE_REF, mConnectionHandler);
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

        public void Done(List<TestNfcCardResult> results)
        {
            int size = 4+1+4;
			// The list marshaller's SizeOf adds the payload to the 9-byte header.
			size += TestNfcCardResultListMarshaller.SizeOf(results);

            Proglibs.Ipc2.ByteStream sendHeader = mConnectionHandler.Allocate(size);
			Proglibs.Ipc2.IntMarshaller.Encode(sendHeader.Writer, StubId, mConnectionHandler);
			Proglibs.Ipc2.ByteMarshaller.Encode(sendHeader.Writer, mModuleId, mConnectionHandler);
			Proglibs.Ipc2.IntMarshaller.Encode(sendHeader.Writer, (int)FunctionID.TESTNFCCARDREPLYHANDLER_DONE, mConnectionHandler);
			TestNfcCardResultListMarshaller.Encode(sendHeader.Writer, results, mConnectionHandler, mBrokers);
            Proglibs.Ipc2.ByteStream ackBuffer = mConnectionHandler.Send(sendHeader, true);
            mConnectionHandler.Free(ackBuffer);

            // Keeps this proxy alive until Send finishes, so the finalizer cannot release the stub
            // during the call.
            GC.KeepAlive(this);
        }
    }
}
