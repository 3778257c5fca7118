/*
 * Lets an IExternalUserReplyHandler that lives on the client be called from the server through a
 * 4-byte id. Encode on the client registers the handler as an ExternalUserReplyHandlerStub and
 * writes its id. Decode on the server turns the id into an ExternalUserReplyHandlerProxy; on the
 * reverse path a proxy's id is written and the client maps it back to its local handler. Done on
 * the proxy encodes a LoggedInUser after a 9-byte header, and the stub's Receive decodes it and
 * calls the handler. When the proxy is released or finalized, it sends its reference count so the
 * stub's count can be lowered.
 */
using System.IO;
using Ixvera.Proglibs.Ipc2;
using Ixvera.IFace.Userlogin;

namespace Ixvera.IFace.Aai
{
    public static class ExternalUserReplyHandlerMarshaller
    {
        public static int SizeOf(IExternalUserReplyHandler value)
        {
            // Only the int id is marshalled, so the size is 4 for any value.
            return sizeof(int);
        }

        public static void Encode(BinaryWriter toSend, IExternalUserReplyHandler externalUserReplyHandler,
            ConnectionHandler ch, IInterfaceBrokers brokers)
        {
            // Translate actual reference into a unique identifier
            if (ch.IsServer)
            {
            // Server side: the value is expected to be a proxy, and its StubId is the id the
            // client gave.
            var proxy = externalUserReplyHandler as IProxy;
            toSend.Write(proxy.StubId);
            }
            else
            {
               // Client side: the handler object keys the stub, and the lambda lets the broker
               // build it if the connection creates one.
               var stub =  ch.GetOrCreateStub(externalUserReplyHandler, typeof (IExternalUserReplyHandler),
                (key, id, handler) => brokers.Aai.MakeExternalUserReplyHandlerStub(key, id, handler, brokers, externalUserReplyHandler));
            toSend.Write(stub.Id);
            }
        }

        public static IExternalUserReplyHandler Decode(
            BinaryReader data, ConnectionHandler ch, IInterfaceBrokers brokers)
        {
            IExternalUserReplyHandler readRef = null;
            var targetReference = data.ReadInt32();
            if (ch.IsServer)
            {
            // Server side: turns the client's stub id into a proxy, or into null if the as-cast
            // finds another type.
            readRef =
            ch.GetOrCreateProxy(targetReference,
                (stubId, handler) => brokers.Aai.MakeExternalUserReplyHandlerProxy(stubId, handler, brokers)) as IExternalUserReplyHandler;
            }
            else
            {
            // Client side: looks up the stub by id and asks the broker for the handler it wraps.
            var stub= ch.GetStub(targetReference);
            readRef = brokers.Aai.GetExternalUserReplyHandlerInstance(stub);
            }
            return readRef;
        }
    }
    internal class ExternalUserReplyHandlerProxy : IExternalUserReplyHandler, IProxy
    {
        private bool mDisposed = false;
        private ConnectionHandler mConnectionHandler;
        private readonly IInterfaceBrokers mBrokers;
        private byte mModuleId;
        public int StubId { get; }
        /// <summary>
        /// Sent in full with remove-ref; IncreaseReferenceCount raises it under a lock on this
        /// proxy.
        /// </summary>
        private int mReferenceCount = 1;

        internal ExternalUserReplyHandlerProxy(int stubId, ConnectionHandler connectionHandler, IInterfaceBrokers brokers)
        {
            StubId = stubId;
            mConnectionHandler = connectionHandler;
            mBrokers = brokers;
            mModuleId = mConnectionHandler.GetModuleId("aai");
        }

        ~ExternalUserReplyHandlerProxy()
        {
            try
            {
                // Skipped when ReleaseReferences already ran, so the finalizer does not repeat an
                // explicit release.
                if (!mDisposed)
                {
                    ReleaseReferences();
                }
            }
            catch (System.Exception)
            {
                // Suppress all errors
            }
        }

        public void ReleaseReferences()
        {
            mDisposed = true;
            // Release remote references
            if (mConnectionHandler.IsConnected)
            {
            // Remove-ref carries stub id, module byte, function id and count: 4+1+4+4 = 13 bytes.
            ByteStream message = mConnectionHandler.Allocate(3 * sizeof(int) + sizeof(byte));
            IntMarshaller.Encode(message.Writer, StubId, mConnectionHandler);
            ByteMarshaller.Encode(message.Writer, mModuleId, mConnectionHandler);
            IntMarshaller.Encode(message.Writer,
                (int) FunctionID.EXTERNALUSERREPLYHANDLER__REMOVE_REF, mConnectionHandler);
            IntMarshaller.Encode(message.Writer, mReferenceCount, mConnectionHandler);

            ByteStream ret = mConnectionHandler.Send(message, true);
            mConnectionHandler.Free(ret);
            }
            // Unregistered locally whether or not the message could be sent.
            mConnectionHandler.RemoveProxy(StubId);
        }

        public void IncreaseReferenceCount()
        {
            lock(this)
            {
                ++mReferenceCount;
            }
        }

        public void Done(Ixvera.IFace.Userlogin.LoggedInUser user
            )
        {
            // Starts at 9 bytes of header, and the LoggedInUser's size is added next.
            int dataSize = (sizeof (int)+sizeof(byte))  // Stub id and ModuleId
                            + sizeof (int); // FunctionID

            
            dataSize += Ixvera.IFace.Userlogin.LoggedInUserMarshaller.SizeOf(user);

            ByteStream bytes = mConnectionHandler.Allocate(dataSize);
            IntMarshaller.Encode(bytes.Writer, StubId, mConnectionHandler);
            ByteMarshaller.Encode(bytes.Writer, mModuleId, mConnectionHandler);
            IntMarshaller.Encode(bytes.Writer, (int) (FunctionID.EXTERNALUSERREPLYHANDLER_DONE), mConnectionHandler);
            Ixvera.IFace.Userlogin.LoggedInUserMarshaller.Encode(bytes.Writer, user, mConnectionHandler, mBrokers);

            

            ByteStream ret = mConnectionHandler.Send(bytes, true);
            mConnectionHandler.Free(ret);
            // Holds the proxy alive through Send so its finalizer cannot release the stub
            // mid-call.
            System.GC.KeepAlive(this);
        }
}
    /// <summary>
    /// Client-side dispatcher: owns the real handler and answers messages sent by the proxy.
    /// </summary>
    internal class ExternalUserReplyHandlerStub : IStub
    {
        private readonly byte mModuleId;
        private readonly ConnectionHandler mConnection;
        private readonly IInterfaceBrokers mBrokers;
        private int mReferenceCount = 1;
        internal ExternalUserReplyHandlerStub(object key, int id, ConnectionHandler ch,IInterfaceBrokers brokers, IExternalUserReplyHandler instance)
        {
            mModuleId = ch.GetModuleId("aai");
            Key = key;
            Id = id;
            mConnection = ch;
            mBrokers = brokers;
            Instance = instance;
        }

        internal IExternalUserReplyHandler Instance { get; }
        public int Id { get; }
        public object Key { get; }

        public bool LogCall(int methodId)
        {
            return true;
        }

        public ByteStream Receive(ByteStream data, ConnectionHandler ch)
        {
            ByteStream returnStatus= null;
            // Reads past the module id byte, whose value is not needed here.
            ByteMarshaller.Decode(data.Reader, ch);
            var method = IntMarshaller.Decode(data.Reader, ch);

            var inFunctionID = (FunctionID) method;
            switch (inFunctionID)
            {
                case FunctionID.EXTERNALUSERREPLYHANDLER__REMOVE_REF:
                {
                    var refCnt = IntMarshaller.Decode(data.Reader, ch);
                    // The count from the proxy is passed to the connection together with this stub
                    // and its interface type.
                    DecreaseReferenceCountLocked(refCnt);
                    returnStatus = ch.Allocate(sizeof(int)*0);
                    ch.Free(data);
                }
                break;

                case FunctionID.EXTERNALUSERREPLYHANDLER_DONE:
                    {
                        // Decoding the user needs the brokers as well as the connection, which is
                        // why the stub keeps mBrokers.
                        var user = Ixvera.IFace.Userlogin.LoggedInUserMarshaller.Decode(
                            data.Reader, ch, mBrokers);

                        // Freed after decoding and before the handler runs, so the buffer is not
                        // held during the call.
                        ch.Free(data); // Free encoded byte[] to pool

                    	Instance.Done(user);
                        int size = 0;
                        // Empty reply for a completed call.
                        returnStatus = ch.Allocate(size);
                    }
                    break;

                default:
                    // Unknown function ids are reported with their number and leave returnStatus
                    // null.
                    Ixvera.Proglibs.Dus.Dus.Fatal("Unsupported method: "+method);
                break;
            }
		    return returnStatus;
        }

        public void IncreaseReferenceCount()
        {
            ++mReferenceCount;
        }

        public int DecreaseReferenceCount(int amount)
        {
            // Example: count 2 with amount 2 returns 0; an amount larger than the count fails the
            // assert.
            mReferenceCount -= amount;
            Ixvera.Proglibs.Dus.Dus.Assert(mReferenceCount >= 0, "Negative reference count");
            return mReferenceCount;
        }

        private void DecreaseReferenceCountLocked(int amount)
        {
            mConnection.DecreaseStubReferenceCount(this, amount, typeof(IExternalUserReplyHandler));
        }
    }
}
