/*
 * Forwards Done calls for a domain-groups reply handler to an object in another process. Each call
 * is written into a buffer and sent through the connection handler, and the empty reply is freed.
 * Every message starts with the remote stub id, the module id byte and a function id, in the order
 * the matching stub reads them back. A proxy starts with one reference, and IncreaseReferenceCount
 * adds more. ReleaseReferences, called directly or from the finalizer, sends the whole count in
 * one remove-reference message and unregisters the proxy from the connection handler.
 */
using System;

namespace Ixvera.IFace.Aai
{
    // Class for remote calls to objects of type GetDomainGroupsReplyHandlerI
    internal class GetDomainGroupsReplyHandlerProxy : IGetDomainGroupsReplyHandler, Ixvera.Proglibs.Ipc2.IProxy
    {
        /// <summary>
        /// Set once ReleaseReferences starts, so the finalizer does not send a second
        /// remove-reference message for the same proxy.
        /// </summary>
        private bool mDisposed = false;
        private Ixvera.Proglibs.Ipc2.ConnectionHandler mConnectionHandler;
        private readonly IInterfaceBrokers mBrokers;
        // Reference count to keep track of when to remove ourselves
        private int mReferenceCount = 1;
        /// <summary>
        /// Looked up from the connection handler when the proxy is built, and written as the second
        /// field of every message, after the stub id.
        /// </summary>
        private byte mModuleId;

        // Id of the stub at the remote side.
        public int StubId { get; }

        // Constructor
        internal GetDomainGroupsReplyHandlerProxy(int stubId, Ixvera.Proglibs.Ipc2.ConnectionHandler connectionHandler, IInterfaceBrokers brokers)
        {
            StubId = stubId;
            mConnectionHandler = connectionHandler;
            mBrokers = brokers;
            // The module is looked up by name through the connection handler, and the resulting
            // byte goes into each outgoing message header.
            mModuleId = mConnectionHandler.GetModuleId("aai");
        }

        // Destructor
        ~GetDomainGroupsReplyHandlerProxy()
        {
            // Any exception is swallowed here, because an exception escaping a finalizer would end
            // the process.
            try
            {
                if (!mDisposed)
                {
                    ReleaseReferences();
                }
            }
            catch (Exception)
            {
            }
        }

        // Method for releasing references to this object for garbage collection
        public void ReleaseReferences()
        {
            // Marked before any sending, so if the send throws and the object is later finalized,
            // the finalizer skips the release.
            mDisposed = true;
            if (mConnectionHandler.IsConnected)
            {
                // 13 bytes: the 9-byte header (stub id, module id, function id) plus the 4-byte
                // reference count.
                Ixvera.Proglibs.Ipc2.ByteStream sndData = mConnectionHandler.Allocate(13);
                Ixvera.Proglibs.Ipc2.IntMarshaller.Encode(sndData.Writer, StubId, mConnectionHandler);
                Ixvera.Proglibs.Ipc2.ByteMarshaller.Encode(sndData.Writer, mModuleId, mConnectionHandler);
                Ixvera.Proglibs.Ipc2.IntMarshaller.Encode(sndData.Writer, (int)FunctionID.GETDOMAINGROUPSREPLYHANDLER__REMOVE_REF, mConnectionHandler);
                // Sends the accumulated count, e.g. 3 after two IncreaseReferenceCount calls, so
                // the remote stub drops all of this proxy's references at once.
                Ixvera.Proglibs.Ipc2.IntMarshaller.Encode(sndData.Writer, mReferenceCount, mConnectionHandler);
                Ixvera.Proglibs.Ipc2.ByteStream rcvData = mConnectionHandler.Send(sndData, true);
                mConnectionHandler.Free(rcvData);
            }
            // Runs even when the connection is down, so the local registration is dropped whether
            // or not the remote side was told.
            mConnectionHandler.RemoveProxy(StubId);
        }

        // Increase the reference count.
        public void IncreaseReferenceCount()
        {
            // The count starts at 1 for the reference created with the proxy, so after n increases
            // ReleaseReferences reports n + 1.
            lock (this)
            {
                mReferenceCount += 1;
            }
        }

        // Methods in class GetDomainGroupsReplyHandlerI

        public void Done(Ixvera.IFace.Aai.GetDomainGroupsResult result)
        {
            // Calculate message size
            int messageSize = 9;
            // The fixed 9 covers the header, and the result's marshalled size is added so the
            // buffer is allocated at its full length before encoding.
            messageSize += Ixvera.IFace.Aai.GetDomainGroupsResultMarshaller.SizeOf(result);

            // Format data and send
            Ixvera.Proglibs.Ipc2.ByteStream data = mConnectionHandler.Allocate(messageSize);
            Ixvera.Proglibs.Ipc2.IntMarshaller.Encode(data.Writer, StubId, mConnectionHandler);
            Ixvera.Proglibs.Ipc2.ByteMarshaller.Encode(data.Writer, mModuleId, mConnectionHandler);
            Ixvera.Proglibs.Ipc2.IntMarshaller.Encode(data.Writer, (int)FunctionID.GETDOMAINGROUPSREPLYHANDLER_DONE, mConnectionHandler);
            Ixvera.IFace.Aai.GetDomainGroupsResultMarshaller.Encode(data.Writer, result, mConnectionHandler, mBrokers);
            // The stub answers Done with a zero-length buffer, so the returned stream is only
            // freed.
            Ixvera.Proglibs.Ipc2.ByteStream retData = mConnectionHandler.Send(data, true);
            mConnectionHandler.Free(retData);
            // Keeps this proxy reachable until the send has returned, so the finalizer cannot
            // release the remote references while the call is still in flight.
            GC.KeepAlive(this);
        }
    }
}
