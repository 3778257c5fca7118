/*
 * Forwards the Done call of a hotfolder reply handler to an object in another process. Done writes
 * the remote stub id, the module id byte, the function id and the encoded result into one buffer,
 * sends it and frees the empty reply. The reference count starts at 1 and grows through
 * IncreaseReferenceCount. ReleaseReferences, run directly or from the finalizer, sends that count
 * to the stub in one message and unregisters the proxy from the connection handler.
 */
using System;

namespace Ixvera.IFace.Aai
{
    // Class for remote calls to objects of type HotfolderReplyHandlerI
    internal class HotfolderReplyHandlerProxy : IHotfolderReplyHandler, Ixvera.Proglibs.Ipc2.IProxy
    {
        /// <summary>
        /// Set when ReleaseReferences starts; the finalizer skips the release once it is true.
        /// </summary>
        private bool mDisposed = false;
        private Ixvera.Proglibs.Ipc2.ConnectionHandler mConnectionHandler;
        private readonly IInterfaceBrokers mBrokers;
        // Reference count to keep track of when to remove ourselves
        private int mReferenceCount = 1;
        /// <summary>
        /// Module id byte written as the second field of every message.
        /// </summary>
        private byte mModuleId;

        // Id of the stub at the remote side.
        public int StubId { get; }

        // Constructor
        internal HotfolderReplyHandlerProxy(int stubId, Ixvera.Proglibs.Ipc2.ConnectionHandler connectionHandler, IInterfaceBrokers brokers)
        {
            StubId = stubId;
            mConnectionHandler = connectionHandler;
            mBrokers = brokers;
            mModuleId = mConnectionHandler.GetModuleId("aai");
        }

        // Destructor
        ~HotfolderReplyHandlerProxy()
        {
            // Exceptions are caught and dropped here, since one escaping a finalizer would end the
            // process.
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
            // Set before sending, so the finalizer will not repeat the release even if the send
            // throws.
            mDisposed = true;
            if (mConnectionHandler.IsConnected)
            {
                // 13 bytes: the 9-byte header plus the 4-byte reference count.
                Ixvera.Proglibs.Ipc2.ByteStream sndData = mConnectionHandler.Allocate(13);
                Ixvera.Proglibs.Ipc2.IntMarshaller.Encode(sndData.Writer, StubId, mConnectionHandler);
                Ixvera.Proglibs.Ipc2.ByteMarshaller.Encode(sndData.Writer, mModuleId, mConnectionHandler);
                Ixvera.Proglibs.Ipc2.IntMarshaller.Encode(sndData.Writer, (int)FunctionID.HOTFOLDERREPLYHANDLER__REMOVE_REF, mConnectionHandler);
                // Example: after one IncreaseReferenceCount the count is 2, and the stub subtracts
                // 2.
                Ixvera.Proglibs.Ipc2.IntMarshaller.Encode(sndData.Writer, mReferenceCount, mConnectionHandler);
                Ixvera.Proglibs.Ipc2.ByteStream rcvData = mConnectionHandler.Send(sndData, true);
                mConnectionHandler.Free(rcvData);
            }
            // Executed even when disconnected, so the local entry is always removed once the
            // method completes.
            mConnectionHandler.RemoveProxy(StubId);
        }

        // Increase the reference count.
        public void IncreaseReferenceCount()
        {
            lock (this)
            {
                // Starts from 1, so n increases make the reported count n + 1.
                mReferenceCount += 1;
            }
        }

        // Methods in class HotfolderReplyHandlerI

        public void Done(Ixvera.IFace.Aai.HotfolderResult result)
        {
            // Calculate message size
            int messageSize = 9;
            // 9 header bytes plus the result's marshalled size gives the exact buffer length.
            messageSize += Ixvera.IFace.Aai.HotfolderResultMarshaller.SizeOf(result);

            // Format data and send
            Ixvera.Proglibs.Ipc2.ByteStream data = mConnectionHandler.Allocate(messageSize);
            Ixvera.Proglibs.Ipc2.IntMarshaller.Encode(data.Writer, StubId, mConnectionHandler);
            Ixvera.Proglibs.Ipc2.ByteMarshaller.Encode(data.Writer, mModuleId, mConnectionHandler);
            Ixvera.Proglibs.Ipc2.IntMarshaller.Encode(data.Writer, (int)FunctionID.HOTFOLDERREPLYHANDLER_DONE, mConnectionHandler);
            // The result marshaller takes only the connection handler, and the stub decodes it the
            // same way.
            Ixvera.IFace.Aai.HotfolderResultMarshaller.Encode(data.Writer, result, mConnectionHandler);
            // The stub answers with a zero-length buffer, so the returned stream is only freed.
            Ixvera.Proglibs.Ipc2.ByteStream retData = mConnectionHandler.Send(data, true);
            mConnectionHandler.Free(retData);
            // Keeps the proxy reachable until Send returns, so finalization cannot release the
            // remote references mid-call.
            GC.KeepAlive(this);
        }
    }
}
