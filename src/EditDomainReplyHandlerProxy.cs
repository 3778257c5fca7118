/*
 * Forwards IEditDomainReplyHandler.Done to a remote stub. The message holds the stub id, the "aai"
 * module byte, a FunctionID and the encoded EditDomainResult. The proxy keeps a reference count
 * that starts at 1. When ReleaseReferences runs, explicitly or from the finalizer, the whole count
 * is sent to the stub and the proxy is removed from the connection.
 */
namespace Ixvera.IFace.Aai
{
    #pragma warning disable
    internal class EditDomainReplyHandlerProxy : IEditDomainReplyHandler, Ixvera.Proglibs.Ipc2.IProxy
    {
        /// <summary>
        /// Stops the finalizer from releasing again after an explicit ReleaseReferences.
        /// </summary>
        private bool mDisposed = false;
        private Ixvera.Proglibs.Ipc2.ConnectionHandler mConnectionHandler;
        private readonly IInterfaceBrokers mBrokers;
        private byte mModuleId;

        public int StubId { get; private set; }
        /// <summary>
        /// The count sent whole in the remove-ref message. For example, 1 plus one increase sends
        /// 2.
        /// </summary>
        private int mReferenceCount = 1;

        internal EditDomainReplyHandlerProxy(int stubId, Ixvera.Proglibs.Ipc2.ConnectionHandler connectionHandler, IInterfaceBrokers brokers)
        {
            StubId = stubId;
            mConnectionHandler = connectionHandler;
            mBrokers = brokers;
            mModuleId = mConnectionHandler.GetModuleId("aai");
        }

        /// <summary>
        /// Releases only if ReleaseReferences has not already run, and discards any exception.
        /// </summary>
        ~EditDomainReplyHandlerProxy()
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
            // On a closed connection the remove-ref message is skipped, but the proxy is still
            // unregistered below.
            if (mConnectionHandler.IsConnected)
            {
                // 13 bytes: three ints and the module byte.
                Ixvera.Proglibs.Ipc2.ByteStream stream = mConnectionHandler.Allocate(sizeof(int) * 3 + 1);
                Ixvera.Proglibs.Ipc2.IntMarshaller.Encode(stream.Writer, StubId, mConnectionHandler);
                Ixvera.Proglibs.Ipc2.ByteMarshaller.Encode(stream.Writer, mModuleId, mConnectionHandler);
                Ixvera.Proglibs.Ipc2.IntMarshaller.Encode(stream.Writer, (int)FunctionID.EDITDOMAINREPLYHANDLER__REMOVE_REF, mConnectionHandler);
                Ixvera.Proglibs.Ipc2.IntMarshaller.Encode(stream.Writer, mReferenceCount, mConnectionHandler);
                Ixvera.Proglibs.Ipc2.ByteStream result = mConnectionHandler.Send(stream, true);
                mConnectionHandler.Free(result);
            }
            mConnectionHandler.RemoveProxy(StubId);
        }

        public void IncreaseReferenceCount()
        {
            // Locked so that increments from several threads are all counted.
            lock (this)
            {
                mReferenceCount++;
            }
        }

        public void Done(EditDomainResult result)
        {
            // The 9-byte header plus the result's encoded size.
            int size = sizeof(int) * 2 + 1;
            size += EditDomainResultMarshaller.SizeOf(result);
            Ixvera.Proglibs.Ipc2.ByteStream stream = mConnectionHandler.Allocate(size);
            Ixvera.Proglibs.Ipc2.IntMarshaller.Encode(stream.Writer, StubId, mConnectionHandler);
            Ixvera.Proglibs.Ipc2.ByteMarshaller.Encode(stream.Writer, mModuleId, mConnectionHandler);
            Ixvera.Proglibs.Ipc2.IntMarshaller.Encode(stream.Writer, (int)FunctionID.EDITDOMAINREPLYHANDLER_DONE, mConnectionHandler);
            EditDomainResultMarshaller.Encode(stream.Writer, result, mConnectionHandler);
            Ixvera.Proglibs.Ipc2.ByteStream __result = mConnectionHandler.Send(stream, true);
            mConnectionHandler.Free(__result);
            // Keeps the proxy from being finalized before the send completes.
            System.GC.KeepAlive(this);
        }
    }
    #pragma warning restore
}
