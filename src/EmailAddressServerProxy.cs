using System.Collections.Generic;
using System;
using Ixvera.Proglibs.Dus;
using Ixvera.Proglibs.Ipc2;

namespace Ixvera.IFace.Aai
{
    /// <summary>
    /// This class represents the client proxy instance of a EmailAddressServer.
    /// </summary>
    internal class EmailAddressServerProxy : IEmailAddressServer, IProxy
    {
        /// <summary>
        /// Set once ReleaseReferences has started, so the finalizer does not send a second
        /// remove-ref for this proxy.
        /// </summary>
        private bool mDisposed = false; //Used for destructor
        private ConnectionHandler mConnectionHandler;
        private readonly IInterfaceBrokers mBrokers;
        private byte mModuleId; //Used a lot so we keep it here for faster access

        public int StubId { get; }
        /// <summary>
        /// Number of references the stub holds for this proxy. ReleaseReferences sends the whole
        /// count, so the stub can subtract it all in one message.
        /// </summary>
        private int mReferenceCount = 1; /// Start at 1 because of constructor

        /// <summary>
        /// Creates a new instance.
        /// </summary>
        /// <param name="stubId">The id of the EmailAddressServerStub on the server side of the connection we have a proxy instance of.</param>
        /// <param name="connectionHandler">The connection we use to talk with the EmailAddressServerStub.</param>
        /// <param name="brokers">References to all interface brokers.</param>
        internal EmailAddressServerProxy(int stubId, ConnectionHandler connectionHandler, IInterfaceBrokers brokers)
        {
            // StubId is the first field of every request this proxy sends. It routes the message
            // to the matching stub on the other side.
            StubId = stubId;
            mConnectionHandler = connectionHandler;
            mBrokers = brokers;
            mModuleId = mConnectionHandler.GetModuleId("aai");
        }

        /// <summary>
        /// Destructor that automatically releases our references
        /// to the server if El Garbo should be after us.
        /// </summary>
        ~EmailAddressServerProxy()
        {
            try
            {
                // Verify mDisposed to ensure that if unmanaged code below
                // would cause a lockup in the event of right click exit
                // for example
                if (!mDisposed)
                {
                    // Finalizers run on the GC thread, so any exception from the send has to be
                    // caught here rather than escape.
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
        /// Releases all references to the EmailAddressServerStub
        /// and remove the proxy instance from the instance map in
        /// our connection object.
        /// </summary>
        public void ReleaseReferences()
        {
            // Set before any I/O, so that a throw during the send still stops the finalizer from
            // trying again.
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
                IntMarshaller.Encode(toSend.Writer, (int) FunctionID.EMAILADDRESSSERVER__REMOVE_REF,
                    mConnectionHandler);
                // The stub subtracts this amount. If it were sent as 1, a proxy that was handed
                // out several times would leave the stub's count above zero.
                IntMarshaller.Encode(toSend.Writer, mReferenceCount, mConnectionHandler);
                var recv = mConnectionHandler.Send(toSend, true);
                mConnectionHandler.Free(recv);
            }

            // Runs even when disconnected, so the connection's proxy map never keeps a proxy that
            // has released its references.
            mConnectionHandler.RemoveProxy(StubId);
        }

        public void IncreaseReferenceCount()
        {
            // Locked because the connection may hand this proxy out again from another thread
            // while the finalizer reads the count.
            lock (this) { mReferenceCount++; }
        }

        public void AddEmailAddresses(List<EmailRecipient> addresses)
        {
            // Fixed header of 9 bytes (stub id 4 + module id 1 + function id 4), plus the encoded
            // arguments. The stub reads the fields in this same order.
            int size = 4 + 1 + 4;
            size += EmailRecipientListMarshaller.SizeOf(addresses);

            ByteStream toSend = mConnectionHandler.Allocate(size);
            IntMarshaller.Encode(toSend.Writer, StubId, mConnectionHandler);
            ByteMarshaller.Encode(toSend.Writer, mModuleId, mConnectionHandler);
            IntMarshaller.Encode(toSend.Writer, (int) FunctionID.EMAILADDRESSSERVER_ADD_EMAIL_ADDRESSES,
                mConnectionHandler);
            EmailRecipientListMarshaller.Encode(toSend.Writer, addresses, mConnectionHandler, mBrokers);

            // The reply is freed without being read, because this call returns nothing.
            var recv = mConnectionHandler.Send(toSend, true);
            mConnectionHandler.Free(recv);
            // Keeps the proxy reachable until the send is done. Otherwise the finalizer could run
            // ReleaseReferences while the call is still in flight.
            GC.KeepAlive(this);
        }

        public void DeleteEmailAddresses(List<EmailRecipient> addresses)
        {
            int size = 4 + 1 + 4;
            size += EmailRecipientListMarshaller.SizeOf(addresses);

            ByteStream toSend = mConnectionHandler.Allocate(size);
            IntMarshaller.Encode(toSend.Writer, StubId, mConnectionHandler);
            ByteMarshaller.Encode(toSend.Writer, mModuleId, mConnectionHandler);
            IntMarshaller.Encode(toSend.Writer, (int) FunctionID.EMAILADDRESSSERVER_DELETE_EMAIL_ADDRESSES,
                mConnectionHandler);
            EmailRecipientListMarshaller.Encode(toSend.Writer, addresses, mConnectionHandler, mBrokers);

            var recv = mConnectionHandler.Send(toSend, true);
            mConnectionHandler.Free(recv);
            GC.KeepAlive(this);
        }

        public Result ImportEmailAddresses(string filepath)
        {
            int size = 4 + 1 + 4;
            size += StringMarshaller.SizeOf(filepath);

            ByteStream toSend = mConnectionHandler.Allocate(size);
            IntMarshaller.Encode(toSend.Writer, StubId, mConnectionHandler);
            ByteMarshaller.Encode(toSend.Writer, mModuleId, mConnectionHandler);
            IntMarshaller.Encode(toSend.Writer, (int) FunctionID.EMAILADDRESSSERVER_IMPORT_EMAIL_ADDRESSES,
                mConnectionHandler);
            StringMarshaller.Encode(toSend.Writer, filepath, mConnectionHandler);

            var recv = mConnectionHandler.Send(toSend, true);
            // For a call with a return value, a null reply means the connection dropped. Decoding
            // would then fail, so it is asserted first.
            Dus.Assert((recv != null), "The connection was lost unexpectedly during method call but 'EmailAddressServer.ImportEmailAddresses' has a return value or out params!");
            Result result = ResultMarshaller.Decode(recv.Reader, mConnectionHandler);

            // Freed only after the Result has been decoded from the reply's reader.
            mConnectionHandler.Free(recv);
            GC.KeepAlive(this);

            return result;
        }

        public Result ExportEmailAddresses(string filepath)
        {
            int size = 4 + 1 + 4;
            size += StringMarshaller.SizeOf(filepath);

            ByteStream toSend = mConnectionHandler.Allocate(size);
            IntMarshaller.Encode(toSend.Writer, StubId, mConnectionHandler);
            ByteMarshaller.Encode(toSend.Writer, mModuleId, mConnectionHandler);
            IntMarshaller.Encode(toSend.Writer, (int) FunctionID.EMAILADDRESSSERVER_EXPORT_EMAIL_ADDRESSES,
                mConnectionHandler);
            StringMarshaller.Encode(toSend.Writer, filepath, mConnectionHandler);

            var recv = mConnectionHandler.Send(toSend, true);
            Dus.Assert((recv != null), "The connection was lost unexpectedly during method call but 'EmailAddressServer.ExportEmailAddresses' has a return value or out params!");
            Result result = ResultMarshaller.Decode(recv.Reader, mConnectionHandler);

            mConnectionHandler.Free(recv);
            GC.KeepAlive(this);

            return result;
        }

        public void GetEmailAddresses(string filter, bool onlyCheckUserId, IGetEmailAddressesReplyHandler replyHandler)
        {
            int size = 4 + 1 + 4;
            size += StringMarshaller.SizeOf(filter);
            size += BoolMarshaller.SizeOf(onlyCheckUserId);
            // The handler is sent as a 4-byte id, not by value. Callbacks reach it later through
            // that id.
            size += GetEmailAddressesReplyHandlerMarshaller.SizeOf(replyHandler);

            ByteStream toSend = mConnectionHandler.Allocate(size);
            IntMarshaller.Encode(toSend.Writer, StubId, mConnectionHandler);
            ByteMarshaller.Encode(toSend.Writer, mModuleId, mConnectionHandler);
            IntMarshaller.Encode(toSend.Writer, (int) FunctionID.EMAILADDRESSSERVER_GET_EMAIL_ADDRESSES,
                mConnectionHandler);
            StringMarshaller.Encode(toSend.Writer, filter, mConnectionHandler);
            BoolMarshaller.Encode(toSend.Writer, onlyCheckUserId, mConnectionHandler);
            // On the client this registers a stub for the handler, so the server can call Failed
            // or Succeeded back through it.
            GetEmailAddressesReplyHandlerMarshaller.Encode(toSend.Writer, replyHandler, mConnectionHandler, mBrokers);

            var recv = mConnectionHandler.Send(toSend, true);
            mConnectionHandler.Free(recv);
            // Keeps the handler alive at least until its stub is registered and the request has
            // been sent.
            GC.KeepAlive(replyHandler);
            GC.KeepAlive(this);
        }
    }
}
