/*
 * Forwards ITestDomainReplyHandler.Done to a remote stub. The nine results are packed after a
 * 9-byte header holding the stub id, the "aai" module byte and a FunctionID. The field order in
 * Done is a contract: the stub decodes the fields in exactly this sequence. Like the other
 * proxies, it keeps a reference count starting at 1. It sends that count to the stub and
 * unregisters from the connection when released, explicitly or from the finalizer.
 */
namespace Ixvera.IFace.Aai
{
    #pragma warning disable
    internal class TestDomainReplyHandlerProxy : ITestDomainReplyHandler, Ixvera.Proglibs.Ipc2.IProxy
    {
        /// <summary>
        /// Set by ReleaseReferences so the finalizer skips a second release.
        /// </summary>
        private bool mDisposed = false;
        private Ixvera.Proglibs.Ipc2.ConnectionHandler mConnectionHandler;
        private readonly IInterfaceBrokers mBrokers;
        private byte mModuleId;

        public int StubId { get; private set; }
        /// <summary>
        /// The count sent whole to the stub on release. For example, after three increases it is 4.
        /// </summary>
        private int mReferenceCount = 1;

        internal TestDomainReplyHandlerProxy(int stubId, Ixvera.Proglibs.Ipc2.ConnectionHandler connectionHandler, IInterfaceBrokers brokers)
        {
            StubId = stubId;
            mConnectionHandler = connectionHandler;
            mBrokers = brokers;
            mModuleId = mConnectionHandler.GetModuleId("aai");
        }

        /// <summary>
        /// Releases only if that has not happened yet, and swallows any exception.
        /// </summary>
        ~TestDomainReplyHandlerProxy()
        {
            try
            {
                if (!mDisposed)
                {
                    ReleaseReferences();
                }
            }
            catch (System.Exception)
            {
            }
        }

        public void ReleaseReferences()
        {
            mDisposed = true;
            // The remove-ref message needs a live connection, but RemoveProxy runs either way.
            if (mConnectionHandler.IsConnected)
            {
                // 13 bytes: stub id, module byte, function id and count.
                Ixvera.Proglibs.Ipc2.ByteStream stream = mConnectionHandler.Allocate(sizeof(int) * 3 + 1);
                Ixvera.Proglibs.Ipc2.IntMarshaller.Encode(stream.Writer, StubId, mConnectionHandler);
                Ixvera.Proglibs.Ipc2.ByteMarshaller.Encode(stream.Writer, mModuleId, mConnectionHandler);
                Ixvera.Proglibs.Ipc2.IntMarshaller.Encode(stream.Writer, (int)FunctionID.TESTDOMAINREPLYHANDLER__REMOVE_REF, mConnectionHandler);
                Ixvera.Proglibs.Ipc2.IntMarshaller.Encode(stream.Writer, mReferenceCount, mConnectionHandler);
                Ixvera.Proglibs.Ipc2.ByteStream result = mConnectionHandler.Send(stream, true);
                mConnectionHandler.Free(result);
            }
            mConnectionHandler.RemoveProxy(StubId);
        }

        public void IncreaseReferenceCount()
        {
            // The lock keeps concurrent increments from being lost.
            lock (this)
            {
                mReferenceCount++;
            }
        }

        public void Done(DomainOperationResult authenticationResult, string retrievedDisplayName, int retrievedNofGroupsUserIsMemberOf, string firstGroupUserIsMemberOf, DomainOperationResult getDomainGroupsResult, int retrievedTotalNofDomainGroups, DomainGroup firstDomainGroup, DomainOperationResult getEmailAddressResult, System.Collections.Generic.List<EmailRecipient> retrievedEmailAddresses)
        {
            // Starts from the 9 header bytes. Each SizeOf term below must match an Encode call in
            // the same position, or the allocated size and the stub's decode order drift apart.
            int size = sizeof(int) * 2 + 1;
            size += DomainOperationResultMarshaller.SizeOf(authenticationResult);
            size += Ixvera.Proglibs.Ipc2.StringMarshaller.SizeOf(retrievedDisplayName);
            size += Ixvera.Proglibs.Ipc2.IntMarshaller.SizeOf(retrievedNofGroupsUserIsMemberOf);
            size += Ixvera.Proglibs.Ipc2.StringMarshaller.SizeOf(firstGroupUserIsMemberOf);
            size += DomainOperationResultMarshaller.SizeOf(getDomainGroupsResult);
            size += Ixvera.Proglibs.Ipc2.IntMarshaller.SizeOf(retrievedTotalNofDomainGroups);
            size += DomainGroupMarshaller.SizeOf(firstDomainGroup);
            size += DomainOperationResultMarshaller.SizeOf(getEmailAddressResult);
            size += EmailRecipientListMarshaller.SizeOf(retrievedEmailAddresses);
            Ixvera.Proglibs.Ipc2.ByteStream stream = mConnectionHandler.Allocate(size);
            Ixvera.Proglibs.Ipc2.IntMarshaller.Encode(stream.Writer, StubId, mConnectionHandler);
            Ixvera.Proglibs.Ipc2.ByteMarshaller.Encode(stream.Writer, mModuleId, mConnectionHandler);
            Ixvera.Proglibs.Ipc2.IntMarshaller.Encode(stream.Writer, (int)FunctionID.TESTDOMAINREPLYHANDLER_DONE, mConnectionHandler);
            // From here on, the write order must stay identical to the decode order in
            // TestDomainReplyHandlerStub.Receive.
            DomainOperationResultMarshaller.Encode(stream.Writer, authenticationResult, mConnectionHandler);
            Ixvera.Proglibs.Ipc2.StringMarshaller.Encode(stream.Writer, retrievedDisplayName, mConnectionHandler);
            Ixvera.Proglibs.Ipc2.IntMarshaller.Encode(stream.Writer, retrievedNofGroupsUserIsMemberOf, mConnectionHandler);
            Ixvera.Proglibs.Ipc2.StringMarshaller.Encode(stream.Writer, firstGroupUserIsMemberOf, mConnectionHandler);
            DomainOperationResultMarshaller.Encode(stream.Writer, getDomainGroupsResult, mConnectionHandler);
            Ixvera.Proglibs.Ipc2.IntMarshaller.Encode(stream.Writer, retrievedTotalNofDomainGroups, mConnectionHandler);
            DomainGroupMarshaller.Encode(stream.Writer, firstDomainGroup, mConnectionHandler, mBrokers);
            DomainOperationResultMarshaller.Encode(stream.Writer, getEmailAddressResult, mConnectionHandler);
            EmailRecipientListMarshaller.Encode(stream.Writer, retrievedEmailAddresses, mConnectionHandler, mBrokers);
            // The reply stream is freed unread because Done returns nothing.
            Ixvera.Proglibs.Ipc2.ByteStream __result = mConnectionHandler.Send(stream, true);
            mConnectionHandler.Free(__result);
            // Keeps the proxy reachable until the send is done, so the finalizer cannot release
            // references during the call.
            System.GC.KeepAlive(this);
        }
    }
    #pragma warning restore
}
