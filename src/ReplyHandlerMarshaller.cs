/*
 * Turns IReplyHandler references into 4-byte ids for an IPC connection and relays the
 * argument-less Done call from server to client. The client's Encode registers the handler as a
 * ReplyHandlerStub. The server's Decode wraps the id in a ReplyHandlerProxy, whose Done sends only
 * the 9-byte header. ReplyHandlerStub.Receive dispatches on the function id: it either calls Done
 * on the real handler or passes a remove-ref count to the connection.
 */
using System.IO;
using Ixvera.Proglibs.Ipc2;

namespace Ixvera.IFace.Aai
{
    public static class ReplyHandlerMarshaller
    {
        public static int SizeOf(IReplyHandler value)
        {
            // 4 bytes regardless of value: just the id.
            return sizeof(int);
        }

        public static void Encode(BinaryWriter toSend, IReplyHandler replyHandler,
            ConnectionHandler ch, IInterfaceBrokers brokers)
        {
            // Translate actual reference into a unique identifier
            if (ch.IsServer)
            {
            // Server side: assumes a proxy; a plain handler gives a null cast, and reading StubId
            // then throws.
            var proxy = replyHandler as IProxy;
            toSend.Write(proxy.StubId);
            }
            else
            {
               // Client side: the handler object is the key, and the lambda creates a broker stub
               // when the connection needs one.
               var stub =  ch.GetOrCreateStub(replyHandler, typeof (IReplyHandler),
                (key, id, handler) => brokers.Aai.MakeReplyHandlerStub(key, id, handler, brokers, replyHandler));
            toSend.Write(stub.Id);
            }
        }

        public static IReplyHandler Decode(
            BinaryReader data, ConnectionHandler ch, IInterfaceBrokers brokers)
        {
            IReplyHandler readRef = null;
            var targetReference = data.ReadInt32();
            if (ch.IsServer)
            {
            // Server side: the client's id is mapped to a proxy through the broker lambda.
            readRef =
            ch.GetOrCreateProxy(targetReference,
                (stubId, handler) => brokers.Aai.MakeReplyHandlerProxy(stubId, handler, brokers)) as IReplyHandler;
            }
            else
            {
            // Client side: the id is a stub this side created, so the wrapped handler is returned.
            var stub= ch.GetStub(targetReference);
            readRef = brokers.Aai.GetReplyHandlerInstance(stub);
            }
            return readRef;
        }
    }
    internal class ReplyHandlerProxy : IReplyHandler, IProxy
    {
        private bool mDisposed = false;
        private ConnectionHandler mConnectionHandler;
        private readonly IInterfaceBrokers mBrokers;
        private byte mModuleId;
        public int StubId { get; }
        /// <summary>
        /// Total references this proxy holds on the stub; the whole count is sent in remove-ref.
        /// </summary>
        private int mReferenceCount = 1;

        internal ReplyHandlerProxy(int stubId, ConnectionHandler connectionHandler, IInterfaceBrokers brokers)
        {
            StubId = stubId;
            mConnectionHandler = connectionHandler;
            mBrokers = brokers;
            mModuleId = mConnectionHandler.GetModuleId("aai");
        }

        ~ReplyHandlerProxy()
        {
            // Exceptions are suppressed since one thrown by a finalizer would end the process.
            try
            {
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
            // Marked first so the finalizer skips a release that already happened.
            mDisposed = true;
            // Release remote references
            if (mConnectionHandler.IsConnected)
            {
            // Room for three 4-byte ints and one module byte, 13 bytes in all.
            ByteStream message = mConnectionHandler.Allocate(3 * sizeof(int) + sizeof(byte));
            IntMarshaller.Encode(message.Writer, StubId, mConnectionHandler);
            ByteMarshaller.Encode(message.Writer, mModuleId, mConnectionHandler);
            IntMarshaller.Encode(message.Writer,
                (int) FunctionID.REPLYHANDLER__REMOVE_REF, mConnectionHandler);
            IntMarshaller.Encode(message.Writer, mReferenceCount, mConnectionHandler);

            ByteStream ret = mConnectionHandler.Send(message, true);
            mConnectionHandler.Free(ret);
            }
            mConnectionHandler.RemoveProxy(StubId);
        }

        public void IncreaseReferenceCount()
        {
            lock(this)
            {
                ++mReferenceCount;
            }
        }

        public void Done(
            )
        {
            // Done has no arguments, so the message is just 9 bytes: stub id 4, module 1, function
            // id 4.
            int dataSize = (sizeof (int)+sizeof(byte))  // Stub id and ModuleId
                            + sizeof (int); // FunctionID

            ByteStream bytes = mConnectionHandler.Allocate(dataSize);
            IntMarshaller.Encode(bytes.Writer, StubId, mConnectionHandler);
            ByteMarshaller.Encode(bytes.Writer, mModuleId, mConnectionHandler);
            IntMarshaller.Encode(bytes.Writer, (int) (FunctionID.REPLYHANDLER_DONE), mConnectionHandler);

            

            ByteStream ret = mConnectionHandler.Send(bytes, true);
            mConnectionHandler.Free(ret);
            // Keeps this proxy from being finalized until the send has returned.
            System.GC.KeepAlive(this);
        }
}
    /// <summary>
    /// Client-side endpoint holding the real IReplyHandler that receives calls made on the proxy.
    /// </summary>
    internal class ReplyHandlerStub : IStub
    {
        private readonly byte mModuleId;
        private readonly ConnectionHandler mConnection;
        private readonly IInterfaceBrokers mBrokers;
        /// <summary>
        /// Starts at 1; DecreaseReferenceCount lowers it by the counts that proxies send.
        /// </summary>
        private int mReferenceCount = 1;
        internal ReplyHandlerStub(object key, int id, ConnectionHandler ch,IInterfaceBrokers brokers, IReplyHandler instance)
        {
            mModuleId = ch.GetModuleId("aai");
            Key = key;
            Id = id;
            mConnection = ch;
            mBrokers = brokers;
            Instance = instance;
        }

        internal IReplyHandler Instance { get; }
        public int Id { get; }
        public object Key { get; }

        public bool LogCall(int methodId)
        {
            return true;
        }

        public ByteStream Receive(ByteStream data, ConnectionHandler ch)
        {
            ByteStream returnStatus= null;
            // Consumes the module id byte so the reader is at the function id.
            ByteMarshaller.Decode(data.Reader, ch);
            var method = IntMarshaller.Decode(data.Reader, ch);

            var inFunctionID = (FunctionID) method;
            switch (inFunctionID)
            {
                case FunctionID.REPLYHANDLER__REMOVE_REF:
                {
                    var refCnt = IntMarshaller.Decode(data.Reader, ch);
                    // Hands the decrease to the connection together with this stub and its
                    // interface type.
                    DecreaseReferenceCountLocked(refCnt);
                    returnStatus = ch.Allocate(sizeof(int)*0);
                    ch.Free(data);
                }
                break;

                case FunctionID.REPLYHANDLER_DONE:
                    {
                        // There is nothing to decode for Done, so the buffer is freed at once.
                        ch.Free(data); // Free encoded byte[] to pool

                        Instance.Done();
                        int size = 0;
                        // Zero-byte reply once the handler returns.
                        returnStatus = ch.Allocate(size);
                    }
                    break;

                default:
                    // An unrecognised id is reported by number, and returnStatus remains null.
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
            // Example: count 1 with amount 1 gives 0; any result under 0 fails the assert.
            mReferenceCount -= amount;
            Ixvera.Proglibs.Dus.Dus.Assert(mReferenceCount >= 0, "Negative reference count");
            return mReferenceCount;
        }

        private void DecreaseReferenceCountLocked(int amount)
        {
            mConnection.DecreaseStubReferenceCount(this, amount, typeof(IReplyHandler));
        }
    }
}
