/*
 * Moves IEditGroupReplyHandler references across an IPC connection as 4-byte ids and routes Done
 * calls between the two sides. The client's Encode registers its handler as an
 * EditGroupReplyHandlerStub and writes the stub id, and the server's Decode wraps that id in an
 * EditGroupReplyHandlerProxy. Calling Done on the proxy sends the stub id, module byte, function
 * id and the encoded result. The stub's Receive then decodes the result and calls the real
 * handler. Reference counts pass from proxy to stub in a remove-ref message, and the stub hands
 * the decrease to the connection.
 */
using System.IO;
using Ixvera.Proglibs.Ipc2;

namespace Ixvera.IFace.Aai
{
    public static class EditGroupReplyHandlerMarshaller
    {
        public static int SizeOf(IEditGroupReplyHandler value)
        {
            // Fixed 4 bytes: the wire form is only the id, so value is never read.
            return sizeof(int);
        }

        public static void Encode(BinaryWriter toSend, IEditGroupReplyHandler editGroupReplyHandler,
            ConnectionHandler ch, IInterfaceBrokers brokers)
        {
            // Translate actual reference into a unique identifier
            if (ch.IsServer)
            {
            // Server side: only proxies are expected here; a non-proxy makes the as-cast null, and
            // reading StubId then throws.
            var proxy = editGroupReplyHandler as IProxy;
            toSend.Write(proxy.StubId);
            }
            else
            {
               // Client side: the handler is the stub key, and the lambda supplies a broker-made
               // stub when one must be created.
               var stub =  ch.GetOrCreateStub(editGroupReplyHandler, typeof (IEditGroupReplyHandler),
                (key, id, handler) => brokers.Aai.MakeEditGroupReplyHandlerStub(key, id, handler, brokers, editGroupReplyHandler));
            toSend.Write(stub.Id);
            }
        }

        public static IEditGroupReplyHandler Decode(
            BinaryReader data, ConnectionHandler ch, IInterfaceBrokers brokers)
        {
            IEditGroupReplyHandler readRef = null;
            var targetReference = data.ReadInt32();
            if (ch.IsServer)
            {
            readRef =
            ch.GetOrCreateProxy(targetReference,
                (stubId, handler) => brokers.Aai.MakeEditGroupReplyHandlerProxy(stubId, handler, brokers)) as IEditGroupReplyHandler;
            }
            else
            {
            // Client side: the id refers back to a local stub, so the handler it wraps is
            // returned.
            var stub= ch.GetStub(targetReference);
            readRef = brokers.Aai.GetEditGroupReplyHandlerInstance(stub);
            }
            return readRef;
        }
    }
    internal class EditGroupReplyHandlerProxy : IEditGroupReplyHandler, IProxy
    {
        private bool mDisposed = false;
        private ConnectionHandler mConnectionHandler;
        private readonly IInterfaceBrokers mBrokers;
        private byte mModuleId;
        public int StubId { get; }
        /// <summary>
        /// Reference count handed to the stub on release; it starts at 1 for the creating
        /// reference.
        /// </summary>
        private int mReferenceCount = 1;

        internal EditGroupReplyHandlerProxy(int stubId, ConnectionHandler connectionHandler, IInterfaceBrokers brokers)
        {
            StubId = stubId;
            mConnectionHandler = connectionHandler;
            mBrokers = brokers;
            mModuleId = mConnectionHandler.GetModuleId("aai");
        }

        ~EditGroupReplyHandlerProxy()
        {
            // Finalizer fallback for proxies never released explicitly; errors are suppressed
            // because a finalizer exception would end the process.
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
            mDisposed = true;
            // Release remote references
            if (mConnectionHandler.IsConnected)
            {
            // 13 bytes = three ints (stub id, function id, count) + one module byte; nothing is
            // sent when disconnected.
            ByteStream message = mConnectionHandler.Allocate(3 * sizeof(int) + sizeof(byte));
            IntMarshaller.Encode(message.Writer, StubId, mConnectionHandler);
            ByteMarshaller.Encode(message.Writer, mModuleId, mConnectionHandler);
            IntMarshaller.Encode(message.Writer,
                (int) FunctionID.EDITGROUPREPLYHANDLER__REMOVE_REF, mConnectionHandler);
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

        public void Done(EditGroupResult result
            )
        {
            // 9-byte header plus the result's size; the stub reads the fields in this same order.
            int dataSize = (sizeof (int)+sizeof(byte))  // Stub id and ModuleId
                            + sizeof (int); // FunctionID

            
            dataSize += EditGroupResultMarshaller.SizeOf(result);

            ByteStream bytes = mConnectionHandler.Allocate(dataSize);
            IntMarshaller.Encode(bytes.Writer, StubId, mConnectionHandler);
            ByteMarshaller.Encode(bytes.Writer, mModuleId, mConnectionHandler);
            IntMarshaller.Encode(bytes.Writer, (int) (FunctionID.EDITGROUPREPLYHANDLER_DONE), mConnectionHandler);
            EditGroupResultMarshaller.Encode(bytes.Writer, result, mConnectionHandler);

            

            ByteStream ret = mConnectionHandler.Send(bytes, true);
            mConnectionHandler.Free(ret);
            // Prevents finalization of the proxy while the call is still sending.
            System.GC.KeepAlive(this);
        }
}
    /// <summary>
    /// Client-side receiver: holds the real handler and turns incoming messages into calls on it.
    /// </summary>
    internal class EditGroupReplyHandlerStub : IStub
    {
        private readonly byte mModuleId;
        private readonly ConnectionHandler mConnection;
        private readonly IInterfaceBrokers mBrokers;
        /// <summary>
        /// Starts at 1 for the creating registration; remove-ref messages subtract the proxy's
        /// count.
        /// </summary>
        private int mReferenceCount = 1;
        internal EditGroupReplyHandlerStub(object key, int id, ConnectionHandler ch,IInterfaceBrokers brokers, IEditGroupReplyHandler instance)
        {
            mModuleId = ch.GetModuleId("aai");
            Key = key;
            Id = id;
            mConnection = ch;
            mBrokers = brokers;
            Instance = instance;
        }

        internal IEditGroupReplyHandler Instance { get; }
        public int Id { get; }
        public object Key { get; }

        public bool LogCall(int methodId)
        {
            // Returns true for every method id.
            return true;
        }

        public ByteStream Receive(ByteStream data, ConnectionHandler ch)
        {
            ByteStream returnStatus= null;
            // The module id byte is read and discarded only to advance to the function id.
            ByteMarshaller.Decode(data.Reader, ch);
            var method = IntMarshaller.Decode(data.Reader, ch);

            var inFunctionID = (FunctionID) method;
            switch (inFunctionID)
            {
                case FunctionID.EDITGROUPREPLYHANDLER__REMOVE_REF:
                {
                    var refCnt = IntMarshaller.Decode(data.Reader, ch);
                    // Hands the count to the connection, along with this stub and its interface
                    // type, rather than changing the field directly.
                    DecreaseReferenceCountLocked(refCnt);
                    // Zero-length reply: remove-ref returns no data.
                    returnStatus = ch.Allocate(sizeof(int)*0);
                    ch.Free(data);
                }
                break;

                case FunctionID.EDITGROUPREPLYHANDLER_DONE:
                    {
                        var result = EditGroupResultMarshaller.Decode(
                            data.Reader, ch);

                        // Freed only after the result is decoded, since the reader reads from this
                        // buffer.
                        ch.Free(data); // Free encoded byte[] to pool

                    	Instance.Done(result);
                        int size = 0;
                        returnStatus = ch.Allocate(size);
                    }
                    break;

                default:
                    // Any other function id is reported with its number, and returnStatus stays
                    // null on this path.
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
            // Example: count 3 minus amount 3 gives 0, which is returned; a result below 0 trips
            // the assert.
            mReferenceCount -= amount;
            Ixvera.Proglibs.Dus.Dus.Assert(mReferenceCount >= 0, "Negative reference count");
            return mReferenceCount;
        }

        private void DecreaseReferenceCountLocked(int amount)
        {
            mConnection.DecreaseStubReferenceCount(this, amount, typeof(IEditGroupReplyHandler));
        }
    }
}
