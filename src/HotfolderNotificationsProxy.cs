/*
 * Forwards hotfolder notification calls to an object in another process. Each of the six
 * notification methods sizes a buffer, writes the header (remote stub id, module id byte, function
 * id) and then its arguments, sends it through the connection handler and frees the empty reply.
 * The proxy keeps a reference count starting at 1, raised by IncreaseReferenceCount.
 * ReleaseReferences, run directly or by the finalizer, reports the whole count to the remote stub
 * in one message and removes the proxy from the connection handler.
 */
using System;

namespace Ixvera.IFace.Aai
{
    // Class for remote calls to objects of type HotfolderNotificationsI
    internal class HotfolderNotificationsProxy : IHotfolderNotifications, Ixvera.Proglibs.Ipc2.IProxy
    {
        /// <summary>
        /// Set as soon as ReleaseReferences begins; the finalizer checks it so the remove-reference
        /// message goes out at most once from there.
        /// </summary>
        private bool mDisposed = false;
        private Ixvera.Proglibs.Ipc2.ConnectionHandler mConnectionHandler;
        private readonly IInterfaceBrokers mBrokers;
        // Reference count to keep track of when to remove ourselves
        private int mReferenceCount = 1;
        /// <summary>
        /// Module id byte taken from the connection handler; it is the second header field of every
        /// message.
        /// </summary>
        private byte mModuleId;

        // Id of the stub at the remote side.
        public int StubId { get; }

        // Constructor
        internal HotfolderNotificationsProxy(int stubId, Ixvera.Proglibs.Ipc2.ConnectionHandler connectionHandler, IInterfaceBrokers brokers)
        {
            StubId = stubId;
            mConnectionHandler = connectionHandler;
            mBrokers = brokers;
            // The module is looked up by name, once per proxy, instead of on every call.
            mModuleId = mConnectionHandler.GetModuleId("aai");
        }

        // Destructor
        ~HotfolderNotificationsProxy()
        {
            // Exceptions are swallowed because one escaping a finalizer would terminate the
            // process; a failed release is simply lost.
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
            // Set before sending, so a throwing send still leaves the proxy marked and the
            // finalizer will not try again.
            mDisposed = true;
            if (mConnectionHandler.IsConnected)
            {
                // 13 bytes: 4 for the stub id, 1 for the module id, 4 for the function id and 4
                // for the reference count.
                Ixvera.Proglibs.Ipc2.ByteStream sndData = mConnectionHandler.Allocate(13);
                Ixvera.Proglibs.Ipc2.IntMarshaller.Encode(sndData.Writer, StubId, mConnectionHandler);
                Ixvera.Proglibs.Ipc2.ByteMarshaller.Encode(sndData.Writer, mModuleId, mConnectionHandler);
                Ixvera.Proglibs.Ipc2.IntMarshaller.Encode(sndData.Writer, (int)FunctionID.HOTFOLDERNOTIFICATIONS__REMOVE_REF, mConnectionHandler);
                // The whole count goes in one message: a proxy increased twice sends 3, and the
                // stub subtracts 3.
                Ixvera.Proglibs.Ipc2.IntMarshaller.Encode(sndData.Writer, mReferenceCount, mConnectionHandler);
                Ixvera.Proglibs.Ipc2.ByteStream rcvData = mConnectionHandler.Send(sndData, true);
                mConnectionHandler.Free(rcvData);
            }
            // Executed whether or not a message was sent, so a disconnected proxy is still removed
            // locally.
            mConnectionHandler.RemoveProxy(StubId);
        }

        // Increase the reference count.
        public void IncreaseReferenceCount()
        {
            lock (this)
            {
                // Locked on the proxy instance; after n increases the count is n + 1, the value
                // ReleaseReferences later sends.
                mReferenceCount += 1;
            }
        }

        // Methods in class HotfolderNotificationsI

        public void HotfolderAdded(int hotfolderId, Ixvera.IFace.Aai.Hotfolder hotfolder)
        {
            // Calculate message size
            int messageSize = 9;
            // Example: 9 header bytes plus the id's size plus the hotfolder's marshalled size
            // gives the exact buffer length.
            messageSize += Ixvera.Proglibs.Ipc2.IntMarshaller.SizeOf(hotfolderId);
            messageSize += Ixvera.IFace.Aai.HotfolderMarshaller.SizeOf(hotfolder);

            // Format data and send
            Ixvera.Proglibs.Ipc2.ByteStream data = mConnectionHandler.Allocate(messageSize);
            // Field order must match the stub's reads: stub id, module id, function id, then
            // arguments in parameter order.
            Ixvera.Proglibs.Ipc2.IntMarshaller.Encode(data.Writer, StubId, mConnectionHandler);
            Ixvera.Proglibs.Ipc2.ByteMarshaller.Encode(data.Writer, mModuleId, mConnectionHandler);
            Ixvera.Proglibs.Ipc2.IntMarshaller.Encode(data.Writer, (int)FunctionID.HOTFOLDERNOTIFICATIONS_HOTFOLDER_ADDED, mConnectionHandler);
            Ixvera.Proglibs.Ipc2.IntMarshaller.Encode(data.Writer, hotfolderId, mConnectionHandler);
            // The hotfolder marshaller gets the brokers as well as the connection handler.
            Ixvera.IFace.Aai.HotfolderMarshaller.Encode(data.Writer, hotfolder, mConnectionHandler, mBrokers);
            // The stub replies with an empty buffer once HotfolderAdded has run on the remote
            // object, so the reply is only freed.
            Ixvera.Proglibs.Ipc2.ByteStream retData = mConnectionHandler.Send(data, true);
            mConnectionHandler.Free(retData);
            // Keeps the proxy alive until Send returns, so finalization cannot release the remote
            // references during the call.
            GC.KeepAlive(this);
        }

        public void HotfolderStopped(int hotfolderId)
        {
            // Calculate message size
            int messageSize = 9;
            // Only the id follows the header, so the buffer is 9 bytes plus the int's marshalled
            // size.
            messageSize += Ixvera.Proglibs.Ipc2.IntMarshaller.SizeOf(hotfolderId);

            // Format data and send
            Ixvera.Proglibs.Ipc2.ByteStream data = mConnectionHandler.Allocate(messageSize);
            Ixvera.Proglibs.Ipc2.IntMarshaller.Encode(data.Writer, StubId, mConnectionHandler);
            Ixvera.Proglibs.Ipc2.ByteMarshaller.Encode(data.Writer, mModuleId, mConnectionHandler);
            Ixvera.Proglibs.Ipc2.IntMarshaller.Encode(data.Writer, (int)FunctionID.HOTFOLDERNOTIFICATIONS_HOTFOLDER_STOPPED, mConnectionHandler);
            // The stub reads exactly one int after the function id for this message.
            Ixvera.Proglibs.Ipc2.IntMarshaller.Encode(data.Writer, hotfolderId, mConnectionHandler);
            Ixvera.Proglibs.Ipc2.ByteStream retData = mConnectionHandler.Send(data, true);
            mConnectionHandler.Free(retData);
            GC.KeepAlive(this);
        }

        public void HotfolderChanged(int hotfolderId, Ixvera.IFace.Aai.Hotfolder hotfolder)
        {
            // Calculate message size
            int messageSize = 9;
            messageSize += Ixvera.Proglibs.Ipc2.IntMarshaller.SizeOf(hotfolderId);
            // Same layout as HotfolderAdded, differing only in the function id, so the stub knows
            // which method to call.
            messageSize += Ixvera.IFace.Aai.HotfolderMarshaller.SizeOf(hotfolder);

            // Format data and send
            Ixvera.Proglibs.Ipc2.ByteStream data = mConnectionHandler.Allocate(messageSize);
            Ixvera.Proglibs.Ipc2.IntMarshaller.Encode(data.Writer, StubId, mConnectionHandler);
            Ixvera.Proglibs.Ipc2.ByteMarshaller.Encode(data.Writer, mModuleId, mConnectionHandler);
            Ixvera.Proglibs.Ipc2.IntMarshaller.Encode(data.Writer, (int)FunctionID.HOTFOLDERNOTIFICATIONS_HOTFOLDER_CHANGED, mConnectionHandler);
            Ixvera.Proglibs.Ipc2.IntMarshaller.Encode(data.Writer, hotfolderId, mConnectionHandler);
            // Encoded after the id, matching the stub's order of reading the id first and the
            // hotfolder second.
            Ixvera.IFace.Aai.HotfolderMarshaller.Encode(data.Writer, hotfolder, mConnectionHandler, mBrokers);
            Ixvera.Proglibs.Ipc2.ByteStream retData = mConnectionHandler.Send(data, true);
            mConnectionHandler.Free(retData);
            GC.KeepAlive(this);
        }

        public void HotfolderRemoved(int hotfolderId)
        {
            // Calculate message size
            int messageSize = 9;
            // Same single-int layout as HotfolderStopped; only the function id tells the two
            // apart.
            messageSize += Ixvera.Proglibs.Ipc2.IntMarshaller.SizeOf(hotfolderId);

            // Format data and send
            Ixvera.Proglibs.Ipc2.ByteStream data = mConnectionHandler.Allocate(messageSize);
            Ixvera.Proglibs.Ipc2.IntMarshaller.Encode(data.Writer, StubId, mConnectionHandler);
            Ixvera.Proglibs.Ipc2.ByteMarshaller.Encode(data.Writer, mModuleId, mConnectionHandler);
            Ixvera.Proglibs.Ipc2.IntMarshaller.Encode(data.Writer, (int)FunctionID.HOTFOLDERNOTIFICATIONS_HOTFOLDER_REMOVED, mConnectionHandler);
            Ixvera.Proglibs.Ipc2.IntMarshaller.Encode(data.Writer, hotfolderId, mConnectionHandler);
            Ixvera.Proglibs.Ipc2.ByteStream retData = mConnectionHandler.Send(data, true);
            mConnectionHandler.Free(retData);
            GC.KeepAlive(this);
        }

        public void SmbFilesharingEnabledChanged(bool enabled)
        {
            // Calculate message size
            int messageSize = 9;
            // Header plus the marshalled size of one bool.
            messageSize += Ixvera.Proglibs.Ipc2.BoolMarshaller.SizeOf(enabled);

            // Format data and send
            Ixvera.Proglibs.Ipc2.ByteStream data = mConnectionHandler.Allocate(messageSize);
            Ixvera.Proglibs.Ipc2.IntMarshaller.Encode(data.Writer, StubId, mConnectionHandler);
            Ixvera.Proglibs.Ipc2.ByteMarshaller.Encode(data.Writer, mModuleId, mConnectionHandler);
            Ixvera.Proglibs.Ipc2.IntMarshaller.Encode(data.Writer, (int)FunctionID.HOTFOLDERNOTIFICATIONS_SMB_FILESHARING_ENABLED_CHANGED, mConnectionHandler);
            // The stub decodes this with BoolMarshaller, so the two encodings must stay paired.
            Ixvera.Proglibs.Ipc2.BoolMarshaller.Encode(data.Writer, enabled, mConnectionHandler);
            Ixvera.Proglibs.Ipc2.ByteStream retData = mConnectionHandler.Send(data, true);
            mConnectionHandler.Free(retData);
            GC.KeepAlive(this);
        }

        public void WebdavFilesharingEnabledChanged(bool enabled)
        {
            // Calculate message size
            int messageSize = 9;
            // Same bool layout as the SMB message, distinguished only by its function id.
            messageSize += Ixvera.Proglibs.Ipc2.BoolMarshaller.SizeOf(enabled);

            // Format data and send
            Ixvera.Proglibs.Ipc2.ByteStream data = mConnectionHandler.Allocate(messageSize);
            Ixvera.Proglibs.Ipc2.IntMarshaller.Encode(data.Writer, StubId, mConnectionHandler);
            Ixvera.Proglibs.Ipc2.ByteMarshaller.Encode(data.Writer, mModuleId, mConnectionHandler);
            Ixvera.Proglibs.Ipc2.IntMarshaller.Encode(data.Writer, (int)FunctionID.HOTFOLDERNOTIFICATIONS_WEBDAV_FILESHARING_ENABLED_CHANGED, mConnectionHandler);
            Ixvera.Proglibs.Ipc2.BoolMarshaller.Encode(data.Writer, enabled, mConnectionHandler);
            Ixvera.Proglibs.Ipc2.ByteStream retData = mConnectionHandler.Send(data, true);
            mConnectionHandler.Free(retData);
            // Kept alive to the end, like the other calls, so the finalizer cannot run mid-send.
            GC.KeepAlive(this);
        }

    }
}
