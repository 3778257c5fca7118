using System.Collections.Generic;
using System;
using Ixvera.Proglibs.Dus;
using Ixvera.Proglibs.Ipc2;

namespace Ixvera.IFace.Aai
{
    /// <summary>
    /// This class represents the client proxy instance of a GetEmailAddressesReplyHandler.
    /// </summary>
    internal class GetEmailAddressesReplyHandlerProxy : IGetEmailAddressesReplyHandler, IProxy
    {
        /// <summary>
        /// Set once ReleaseReferences has started, so the finalizer does not send a second
        /// remove-ref.
        /// </summary>
        private bool mDisposed = false; //Used for destructor
        private ConnectionHandler mConnectionHandler;
        private readonly IInterfaceBrokers mBrokers;
        private byte mModuleId; //Used a lot so we keep it here for faster access

        public int StubId { get; }
        /// <summary>
        /// ReleaseReferences sends the whole count, so the stub can drop all of it in one message.
        /// </summary>
        private int mReferenceCount = 1; /// Start at 1 because of constructor

        /// <summary>
        /// Creates a new instance.
        /// </summary>
        /// <param name="stubId">The id of the GetEmailAddressesReplyHandlerStub on the server side of the connection we have a proxy instance of.</param>
        /// <param name="connectionHandler">The connection we use to talk with the GetEmailAddressesReplyHandlerStub.</param>
        /// <param name="brokers">References to all interface brokers.</param>
        internal GetEmailAddressesReplyHandlerProxy(int stubId, ConnectionHandler connectionHandler,
            IInterfaceBrokers brokers)
        {
            StubId = stubId;
            mConnectionHandler = connectionHandler;
            mBrokers = brokers;
            mModuleId = mConnectionHandler.GetModuleId("aai");
        }

        /// <summary>
        /// Destructor that automatically releases our references
        /// to the server if El Garbo should be after us.
        /// </summary>
        ~GetEmailAddressesReplyHandlerProxy()
        {
            try
            {
                // Verify mDisposed to ensure that if unmanaged code below
                // would cause a lockup in the event of right click exit
                // for example
                if (!mDisposed)
                {
                    // Exceptions are caught below, because throwing from a finalizer would end the
                    // process.
                    ReleaseReferences();
                }
            }
            catch (Exception)
            {
                // If code dies here don't throw since it's a destructor.
                return;
            }
        }

        /// <summary>
        /// Releases all references to the GetEmailAddressesReplyHandlerStub
        /// and remove the proxy instance from the instance map in
        /// our connection object.
        /// </summary>
        public void ReleaseReferences()
        {
            // Set before sending, so a failed send still blocks a repeat from the finalizer.
            mDisposed = true; //To avoid getting in here via the destructor once more.
            if (mConnectionHandler.IsConnected)
            {
                //Try to tell our friend the stub that we no longer exist but it's not required to suceed.
                //This is a resource cleanup for improved performance and avoidance of leaks
                //when lingering running processes should end. It would have been
                //automatically cleaned once the entire connection was dropped but this makes
                //it a bit faster and more resource friendly.
                ByteStream toSend = mConnectionHandler.Allocate(4 + 1 + 4 + 4);
                IntMarshaller.Encode(toSend.Writer, StubId, mConnectionHandler);
                ByteMarshaller.Encode(toSend.Writer, mModuleId, mConnectionHandler);
                IntMarshaller.Encode(toSend.Writer, (int) FunctionID.GETEMAILADDRESSESREPLYHANDLER__REMOVE_REF,
                    mConnectionHandler);
                // The full count is sent so that the stub's count reaches zero with a single
                // message.
                IntMarshaller.Encode(toSend.Writer, mReferenceCount, mConnectionHandler);
                var recv = mConnectionHandler.Send(toSend, true);
                mConnectionHandler.Free(recv);
            }

            // The proxy is dropped from the connection map even when disconnected.
            mConnectionHandler.RemoveProxy(StubId);
        }

        public void IncreaseReferenceCount()
        {
            // Locked because reuse of the proxy and finalization can happen on different threads.
            lock (this) { mReferenceCount++; }
        }

        /// <summary>
        /// This proxy lives on the server. These calls travel back to the client that supplied the
        /// handler.
        /// </summary>
        public void Failed(DomainOperationResult result)
        {
            // 9-byte header, then the result. The field order must match the stub's Receive.
            int size = 4 + 1 + 4;
            size += DomainOperationResultMarshaller.SizeOf(result);

            ByteStream toSend = mConnectionHandler.Allocate(size);
            IntMarshaller.Encode(toSend.Writer, StubId, mConnectionHandler);
            ByteMarshaller.Encode(toSend.Writer, mModuleId, mConnectionHandler);
            IntMarshaller.Encode(toSend.Writer, (int) FunctionID.GETEMAILADDRESSESREPLYHANDLER_FAILED,
                mConnectionHandler);
            DomainOperationResultMarshaller.Encode(toSend.Writer, result, mConnectionHandler);

            var recv = mConnectionHandler.Send(toSend, true);
            mConnectionHandler.Free(recv);
            // Stops the finalizer from releasing the stub while this callback is being sent.
            GC.KeepAlive(this);
        }

        public void Succeeded(List<EmailRecipient> emailAddresses)
        {
            int size = 4 + 1 + 4;
            // The list's encoded size is added to the 9-byte header.
            size += EmailRecipientListMarshaller.SizeOf(emailAddresses);

            ByteStream toSend = mConnectionHandler.Allocate(size);
            IntMarshaller.Encode(toSend.Writer, StubId, mConnectionHandler);
            ByteMarshaller.Encode(toSend.Writer, mModuleId, mConnectionHandler);
            IntMarshaller.Encode(toSend.Writer, (int) FunctionID.GETEMAILADDRESSESREPLYHANDLER_SUCCEEDED,
                mConnectionHandler);
            EmailRecipientListMarshaller.Encode(toSend.Writer, emailAddresses, mConnectionHandler, mBrokers);

            var recv = mConnectionHandler.Send(toSend, true);
            mConnectionHandler.Free(recv);
            GC.KeepAlive(this);
        }
    }
}
