/*
 * Receives hotfolder notification calls from a remote proxy and invokes them on the local
 * Instance. Receive reads the module id and the function id, then decodes the arguments for that
 * function in the order the proxy wrote them. It frees the request buffer, calls the matching
 * Instance method, and returns a zero-length reply. A remove-reference message instead hands its
 * amount, with this stub, to the connection handler. The reference count starts at 1 and may never
 * become negative.
 */
namespace Ixvera.IFace.Aai
{
    // Stub for objects of type HotfolderNotificationsI
    internal class HotfolderNotificationsStub : Ixvera.Proglibs.Ipc2.IStub
    {
        /// <summary>
        /// Counts references held by remote proxies; checked for negativity in
        /// DecreaseReferenceCount.
        /// </summary>
        private int mReferenceCount = 1;
        private readonly byte mModuleId;
        private readonly Ixvera.Proglibs.Ipc2.ConnectionHandler mConnection;
        private readonly IInterfaceBrokers mBrokers;

        // Constructor
        internal HotfolderNotificationsStub(object key, int id, Ixvera.Proglibs.Ipc2.ConnectionHandler ch, IInterfaceBrokers brokers,
                           IHotfolderNotifications instance)
        {
            // Looked up by module name through the connection handler.
            mModuleId = ch.GetModuleId("aai");

            Key = key;
            Id = id;
            mConnection = ch;
            mBrokers = brokers;
            Instance = instance;
        }

        // Local object receiving the dispatched calls
        internal IHotfolderNotifications Instance { get; }

        // Id of this stub.
        public int Id { get; }

        // Key identifying the exported object at the sender's side.
        public object Key { get; }

        // Whether calls to the given method should be logged.
        public bool LogCall(int methodId)
        {
            // Every method id is reported as loggable.
            return true;
        }

        // Receive and dispatch function calls from the remote process. 
        public Ixvera.Proglibs.Ipc2.ByteStream Receive(Ixvera.Proglibs.Ipc2.ByteStream data, Ixvera.Proglibs.Ipc2.ConnectionHandler ch)
        {
            Ixvera.Proglibs.Ipc2.ByteStream retData = null;

            // The module id byte is consumed and ignored. The stream must already be past the stub
            // id written first by the proxy.
            Ixvera.Proglibs.Ipc2.ByteMarshaller.Decode(data.Reader, ch);
            int methodId = Ixvera.Proglibs.Ipc2.IntMarshaller.Decode(data.Reader, ch);
            // An unknown value reaches default, which reports a fatal error and returns null.
            FunctionID functionId = (FunctionID)methodId;

            switch (functionId)
            {
                case FunctionID.HOTFOLDERNOTIFICATIONS__REMOVE_REF:
                    {
                        // The proxy's full reference count, sent once when it is released.
                        int amount = Ixvera.Proglibs.Ipc2.IntMarshaller.Decode(data.Reader, ch);
                        DecreaseReferenceCountLocked(amount);
                        // The reply is empty; the request buffer is freed only after the amount
                        // has been read.
                        retData = ch.Allocate(0);
                        ch.Free(data);
                    }
                    break;
                case FunctionID.HOTFOLDERNOTIFICATIONS_HOTFOLDER_ADDED:
                    {
                        // Arguments are read in the proxy's write order: the id first, then the
                        // hotfolder.
                        int hotfolderId = Ixvera.Proglibs.Ipc2.IntMarshaller.Decode(data.Reader, ch);
                        Ixvera.IFace.Aai.Hotfolder hotfolder = Ixvera.IFace.Aai.HotfolderMarshaller.Decode(data.Reader, ch, mBrokers);
                        // Freed before the local call, once all arguments are decoded, so the
                        // buffer is not held while the handler runs.
                        ch.Free(data);
                        Instance.HotfolderAdded(hotfolderId, hotfolder);
                        int retDataSize = 0;
                        // Notifications return nothing, so each reply is a zero-length buffer.
                        retData = ch.Allocate(retDataSize);
                    }
                    break;
                case FunctionID.HOTFOLDERNOTIFICATIONS_HOTFOLDER_STOPPED:
                    {
                        int hotfolderId = Ixvera.Proglibs.Ipc2.IntMarshaller.Decode(data.Reader, ch);
                        // Only the id is read for this function; reading more would run into data
                        // that is not there.
                        ch.Free(data);
                        Instance.HotfolderStopped(hotfolderId);
                        int retDataSize = 0;
                        retData = ch.Allocate(retDataSize);
                    }
                    break;
                case FunctionID.HOTFOLDERNOTIFICATIONS_HOTFOLDER_CHANGED:
                    {
                        // Same layout as HotfolderAdded; the function id is the only difference.
                        int hotfolderId = Ixvera.Proglibs.Ipc2.IntMarshaller.Decode(data.Reader, ch);
                        Ixvera.IFace.Aai.Hotfolder hotfolder = Ixvera.IFace.Aai.HotfolderMarshaller.Decode(data.Reader, ch, mBrokers);
                        ch.Free(data);
                        Instance.HotfolderChanged(hotfolderId, hotfolder);
                        int retDataSize = 0;
                        retData = ch.Allocate(retDataSize);
                    }
                    break;
                case FunctionID.HOTFOLDERNOTIFICATIONS_HOTFOLDER_REMOVED:
                    {
                        // Same single-int layout as HotfolderStopped.
                        int hotfolderId = Ixvera.Proglibs.Ipc2.IntMarshaller.Decode(data.Reader, ch);
                        ch.Free(data);
                        Instance.HotfolderRemoved(hotfolderId);
                        int retDataSize = 0;
                        retData = ch.Allocate(retDataSize);
                    }
                    break;
                case FunctionID.HOTFOLDERNOTIFICATIONS_SMB_FILESHARING_ENABLED_CHANGED:
                    {
                        // One bool follows the header, decoded with the marshaller that matches
                        // the proxy's encoding.
                        bool enabled = Ixvera.Proglibs.Ipc2.BoolMarshaller.Decode(data.Reader, ch);
                        ch.Free(data);
                        Instance.SmbFilesharingEnabledChanged(enabled);
                        int retDataSize = 0;
                        retData = ch.Allocate(retDataSize);
                    }
                    break;
                case FunctionID.HOTFOLDERNOTIFICATIONS_WEBDAV_FILESHARING_ENABLED_CHANGED:
                    {
                        bool enabled = Ixvera.Proglibs.Ipc2.BoolMarshaller.Decode(data.Reader, ch);
                        // Same bool layout as the SMB case, selected only by the function id.
                        ch.Free(data);
                        Instance.WebdavFilesharingEnabledChanged(enabled);
                        int retDataSize = 0;
                        retData = ch.Allocate(retDataSize);
                    }
                    break;
                default:
                    // Every function id the proxy can send has a case above, so this is reached
                    // only by an id not listed in the switch.
                    Ixvera.Proglibs.Dus.Dus.Fatal("Unsupported method: " + methodId, "DUS", "C:\\agent01\\_work\\5\\b\\Release_x64\\interfaces\\InterMediates\\aai.ifcodegen\\generated\\cs2\\aai\\csharp2\\src\\HotfolderNotificationsStub.cs", 167, "Receive");
                    break;
            }
            return retData;
        }

        // Increase the reference count for this object.
        public void IncreaseReferenceCount()
        {
            mReferenceCount += 1;
        }

        // Decrease the reference count for this object. Returns the new reference count.
        public int DecreaseReferenceCount(int amount)
        {
            // Example: count 2, amount 2 gives 0, which is returned; amount 3 would give -1 and
            // trip the assertion.
            mReferenceCount -= amount;
            Ixvera.Proglibs.Dus.Dus.Assert(mReferenceCount >= 0, "Negative reference count", "DUS", "C:\\agent01\\_work\\5\\b\\Release_x64\\interfaces\\InterMediates\\aai.ifcodegen\\generated\\cs2\\aai\\csharp2\\src\\HotfolderNotificationsStub.cs", 185, "DecreaseReferenceCount");
            return mReferenceCount;
        }

        private void DecreaseReferenceCountLocked(int amount)
        {
            // Hands the decrease to the connection handler with this stub and its interface type,
            // rather than changing the count here.
            mConnection.DecreaseStubReferenceCount(this, amount, typeof(Ixvera.IFace.Aai.IHotfolderNotifications));
        }
    }
}
