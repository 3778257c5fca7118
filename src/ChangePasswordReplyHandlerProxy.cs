using Ixvera.Proglibs.Dus;
using System;
using System.Collections.Generic;

namespace Ixvera.IFace.Aai
{
    internal class ChangePasswordReplyHandlerProxy : IChangePasswordReplyHandler, Proglibs.Ipc2.IProxy
    {
        private bool mDisposed = false;
        private Proglibs.Ipc2.ConnectionHandler mConnectionHandler;

        private readonly IInterfaceBrokers mBrokers;
        private byte mModuleId;

        public int StubId { get; }

        /// <summary>
        /// Starts at 1 for the proxy's creation and grows with each IncreaseReferenceCount. For
        /// example, creation plus two increases sends 3 at release, and the stub subtracts 3.
        /// </summary>
        private int mReferenceCount = 1;

        internal ChangePasswordReplyHandlerProxy(int stubId, Proglibs.Ipc2.ConnectionHandler connectionHandler, IInterfaceBrokers brokers)
        {
            this.StubId = stubId;
            mConnectionHandler = connectionHandler;
            mBrokers = brokers;
            mModuleId = mConnectionHandler.GetModuleId("aai");
        }

        ~ChangePasswordReplyHandlerProxy()
        {
            try
            {
                // Exceptions are swallowed because one escaping a finalizer would end the process.
                if (!mDisposed) ReleaseReferences();
            }
            catch (Exception)
            {
            }
        }

        public void ReleaseReferences()
        {
            mDisposed = true;

            // Without a live connection the peer is not told, but the proxy is still removed
            // below.
            if (mConnectionHandler.IsConnected)
            {
                Proglibs.Ipc2.ByteStream sendHeader;
                // Stub id (4) + module id (1) + function id (4) + count (4) = 13 bytes.
                sendHeader = mConnectionHandler.Allocate(4+1+4+4);
                Proglibs.Ipc2.IntMarshaller.Encode(sendHeader.Writer, StubId, mConnectionHandler);
                Proglibs.Ipc2.ByteMarshaller.Encode(sendHeader.Writer, mModuleId, mConnectionHandler);
                Proglibs.Ipc2.IntMarshaller.Encode(sendHeader.Writer, (int)FunctionID.CHANGEPASSWORDREPLYHANDLER__REMOVE_REF, mConnectionHandler);
                Proglibs.Ipc2.IntMarshaller.Encode(sendHeader.Writer, mReferenceCount, mConnectionHandler);
                // The reply is the stub's zero-length ack, so it is only freed.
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

        public void Succeeded(List<UserMessage> messages)
        {
            // The 9-byte header; the list marshaller's SizeOf adds the payload so the buffer fits
            // the whole message.
            int size = 4+1+4;
			size += UserMessageListMarshaller.SizeOf(messages);

            Proglibs.Ipc2.ByteStream sendHeader = mConnectionHandler.Allocate(size);
			Proglibs.Ipc2.IntMarshaller.Encode(sendHeader.Writer, StubId, mConnectionHandler);
			Proglibs.Ipc2.ByteMarshaller.Encode(sendHeader.Writer, mModuleId, mConnectionHandler);
			Proglibs.Ipc2.IntMarshaller.Encode(sendHeader.Writer, (int)FunctionID.CHANGEPASSWORDREPLYHANDLER_SUCCEEDED, mConnectionHandler);
			UserMessageListMarshaller.Encode(sendHeader.Writer, messages, mConnectionHandler, mBrokers);
            Proglibs.Ipc2.ByteStream ackBuffer = mConnectionHandler.Send(sendHeader, true);
            mConnectionHandler.Free(ackBuffer);

            // Keeps the proxy reachable until Send returns, so the finalizer cannot release the
            // stub while this call is still in flight.
            GC.KeepAlive(this);
        }

        public void Failed(ChangePasswordFailureReason reason)
        {
            // Same layout as Succeeded, with the failure reason as the only argument.
            int size = 4+1+4;
			size += ChangePasswordFailureReasonMarshaller.SizeOf(reason);

            Proglibs.Ipc2.ByteStream sendHeader = mConnectionHandler.Allocate(size);
			Proglibs.Ipc2.IntMarshaller.Encode(sendHeader.Writer, StubId, mConnectionHandler);
			Proglibs.Ipc2.ByteMarshaller.Encode(sendHeader.Writer, mModuleId, mConnectionHandler);
			Proglibs.Ipc2.IntMarshaller.Encode(sendHeader.Writer, (int)FunctionID.CHANGEPASSWORDREPLYHANDLER_FAILED, mConnectionHandler);
			ChangePasswordFailureReasonMarshaller.Encode(sendHeader.Writer, reason, mConnectionHandler);
            Proglibs.Ipc2.ByteStream ackBuffer = mConnectionHandler.Send(sendHeader, true);
            mConnectionHandler.Free(ackBuffer);

            GC.KeepAlive(this);
        }
    }
}
