/*
 * Stands in for a remote IAuthenticateUserReplyHandler: each interface call is packed into a byte
 * stream and sent to the stub named by StubId, where the real handler runs it. Every message
 * starts with a 9-byte header: the stub id, the "aai" module byte and a FunctionID. The arguments
 * follow in a fixed order, and the stub must read them back in that same order. The proxy counts
 * the references it stands for. On ReleaseReferences or finalization it tells the stub to drop all
 * of them in one message and then unregisters itself from the connection.
 */
namespace Ixvera.IFace.Aai
{
    #pragma warning disable
    internal class AuthenticateUserReplyHandlerProxy : IAuthenticateUserReplyHandler, Ixvera.Proglibs.Ipc2.IProxy
    {
        /// <summary>
        /// Set by ReleaseReferences so the finalizer does not release a second time.
        /// </summary>
        private bool mDisposed = false;
        private Ixvera.Proglibs.Ipc2.ConnectionHandler mConnectionHandler;
        private readonly IInterfaceBrokers mBrokers;
        /// <summary>
        /// Module id for "aai", written right after the stub id in every message.
        /// </summary>
        private byte mModuleId;

        public int StubId { get; private set; }
        /// <summary>
        /// Starts at 1 for the reference the proxy is created with, and the whole count goes out in
        /// the remove-ref message. For example, after two IncreaseReferenceCount calls it is 3, and
        /// the stub is told to subtract 3.
        /// </summary>
        private int mReferenceCount = 1;

        internal AuthenticateUserReplyHandlerProxy(int stubId, Ixvera.Proglibs.Ipc2.ConnectionHandler connectionHandler, IInterfaceBrokers brokers)
        {
            StubId = stubId;
            mConnectionHandler = connectionHandler;
            mBrokers = brokers;
            mModuleId = mConnectionHandler.GetModuleId("aai");
        }

        /// <summary>
        /// Releases the remote references only if ReleaseReferences has not run yet. Exceptions are
        /// swallowed because an exception escaping a finalizer would end the process.
        /// </summary>
        ~AuthenticateUserReplyHandlerProxy()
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
            // The remove-ref message can only go out over a live connection, but the local proxy
            // entry is removed either way.
            if (mConnectionHandler.IsConnected)
            {
                // 13 bytes: stub id, module byte, function id and reference count, that is 3 ints
                // plus 1 byte.
                Ixvera.Proglibs.Ipc2.ByteStream stream = mConnectionHandler.Allocate(sizeof(int) * 3 + 1);
                Ixvera.Proglibs.Ipc2.IntMarshaller.Encode(stream.Writer, StubId, mConnectionHandler);
                Ixvera.Proglibs.Ipc2.ByteMarshaller.Encode(stream.Writer, mModuleId, mConnectionHandler);
                Ixvera.Proglibs.Ipc2.IntMarshaller.Encode(stream.Writer, (int)FunctionID.AUTHENTICATEUSERREPLYHANDLER__REMOVE_REF, mConnectionHandler);
                Ixvera.Proglibs.Ipc2.IntMarshaller.Encode(stream.Writer, mReferenceCount, mConnectionHandler);
                // Nothing in the reply is used; the stream is only handed back with Free.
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

        public void Success(string userPrincipalName, string domainName, string userDisplayName, string fullyQualifiedDomainName, System.Collections.Generic.List<string> memberOf, string emailAddress)
        {
            // 9 header bytes (two ints and the module byte), plus each argument's encoded size.
            // The Encode calls below must write the same fields in the same order as these SizeOf
            // terms, and the stub decodes them in that order.
            int size = sizeof(int) * 2 + 1;
            size += Ixvera.Proglibs.Ipc2.StringMarshaller.SizeOf(userPrincipalName);
            size += Ixvera.Proglibs.Ipc2.StringMarshaller.SizeOf(domainName);
            size += Ixvera.Proglibs.Ipc2.StringMarshaller.SizeOf(userDisplayName);
            size += Ixvera.Proglibs.Ipc2.StringMarshaller.SizeOf(fullyQualifiedDomainName);
            size += StringListMarshaller.SizeOf(memberOf);
            size += Ixvera.Proglibs.Ipc2.StringMarshaller.SizeOf(emailAddress);
            Ixvera.Proglibs.Ipc2.ByteStream stream = mConnectionHandler.Allocate(size);
            Ixvera.Proglibs.Ipc2.IntMarshaller.Encode(stream.Writer, StubId, mConnectionHandler);
            Ixvera.Proglibs.Ipc2.ByteMarshaller.Encode(stream.Writer, mModuleId, mConnectionHandler);
            Ixvera.Proglibs.Ipc2.IntMarshaller.Encode(stream.Writer, (int)FunctionID.AUTHENTICATEUSERREPLYHANDLER_SUCCESS, mConnectionHandler);
            Ixvera.Proglibs.Ipc2.StringMarshaller.Encode(stream.Writer, userPrincipalName, mConnectionHandler);
            Ixvera.Proglibs.Ipc2.StringMarshaller.Encode(stream.Writer, domainName, mConnectionHandler);
            Ixvera.Proglibs.Ipc2.StringMarshaller.Encode(stream.Writer, userDisplayName, mConnectionHandler);
            Ixvera.Proglibs.Ipc2.StringMarshaller.Encode(stream.Writer, fullyQualifiedDomainName, mConnectionHandler);
            StringListMarshaller.Encode(stream.Writer, memberOf, mConnectionHandler, mBrokers);
            Ixvera.Proglibs.Ipc2.StringMarshaller.Encode(stream.Writer, emailAddress, mConnectionHandler);
            // The call returns nothing, so the reply stream is freed unread.
            Ixvera.Proglibs.Ipc2.ByteStream __result = mConnectionHandler.Send(stream, true);
            mConnectionHandler.Free(__result);
            // Keeps this proxy reachable until the send has finished, so its finalizer cannot
            // release the stub's references while the call is still in progress.
            System.GC.KeepAlive(this);
        }

        /// <summary>
        /// Uses the same layout as Success, with the Failed function id and the two names followed
        /// by a DomainOperationResult.
        /// </summary>
        public void Failed(string userPrincipalName, string domainName, DomainOperationResult result)
        {
            int size = sizeof(int) * 2 + 1;
            size += Ixvera.Proglibs.Ipc2.StringMarshaller.SizeOf(userPrincipalName);
            size += Ixvera.Proglibs.Ipc2.StringMarshaller.SizeOf(domainName);
            size += DomainOperationResultMarshaller.SizeOf(result);
            Ixvera.Proglibs.Ipc2.ByteStream stream = mConnectionHandler.Allocate(size);
            Ixvera.Proglibs.Ipc2.IntMarshaller.Encode(stream.Writer, StubId, mConnectionHandler);
            Ixvera.Proglibs.Ipc2.ByteMarshaller.Encode(stream.Writer, mModuleId, mConnectionHandler);
            Ixvera.Proglibs.Ipc2.IntMarshaller.Encode(stream.Writer, (int)FunctionID.AUTHENTICATEUSERREPLYHANDLER_FAILED, mConnectionHandler);
            Ixvera.Proglibs.Ipc2.StringMarshaller.Encode(stream.Writer, userPrincipalName, mConnectionHandler);
            Ixvera.Proglibs.Ipc2.StringMarshaller.Encode(stream.Writer, domainName, mConnectionHandler);
            DomainOperationResultMarshaller.Encode(stream.Writer, result, mConnectionHandler);
            Ixvera.Proglibs.Ipc2.ByteStream __result = mConnectionHandler.Send(stream, true);
            mConnectionHandler.Free(__result);
            System.GC.KeepAlive(this);
        }
    }
    #pragma warning restore
}
