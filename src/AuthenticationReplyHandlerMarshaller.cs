/*
 * Passes IAuthenticationReplyHandler references over an IPC connection as 4-byte ids and forwards
 * calls on them back to the side that owns the object. A client encodes its handler by registering
 * a stub with the connection. The server decodes that id into an AuthenticationReplyHandlerProxy,
 * and encoding the proxy later writes the same id back, which the client resolves to its own
 * handler. Succeeded and Failed on the proxy each send a message headed by stub id, module byte
 * and function id. When the proxy is released explicitly or finalized, it sends its reference
 * count back in a remove-ref message.
 */
using System.Collections.Generic;
using System.IO;
using Ixvera.Proglibs.Ipc2;
using Ixvera.IFace.Userlogin;

namespace Ixvera.IFace.Aai
{
    public static class AuthenticationReplyHandlerMarshaller
    {
        public static int SizeOf(IAuthenticationReplyHandler value)
        {
            // Always 4 bytes, whatever the value, because only the id is written.
            return sizeof(int);
        }

        public static void Encode(BinaryWriter toSend, IAuthenticationReplyHandler authenticationReplyHandler,
            ConnectionHandler ch, IInterfaceBrokers brokers)
        {
            // Translate actual reference into a unique identifier
            if (ch.IsServer)
            {
            // On the server the handler must be a proxy made by Decode; for any other object the
            // as-cast gives null, and reading StubId then throws.
            var proxy = authenticationReplyHandler as IProxy;
            toSend.Write(proxy.StubId);
            }
            else
            {
               // On the client the handler itself is the key, and the lambda lets the broker build
               // the stub if the connection must create one.
               var stub =  ch.GetOrCreateStub(authenticationReplyHandler, typeof (IAuthenticationReplyHandler),
                (key, id, handler) => brokers.Aai.MakeAuthenticationReplyHandlerStub(key, id, handler, brokers, authenticationReplyHandler));
            toSend.Write(stub.Id);
            }
        }

        public static IAuthenticationReplyHandler Decode(
            BinaryReader data, ConnectionHandler ch, IInterfaceBrokers brokers)
        {
            IAuthenticationReplyHandler readRef = null;
            var targetReference = data.ReadInt32();
            if (ch.IsServer)
            {
            // On the server the id names a client stub, so it becomes a proxy.
            readRef =
            ch.GetOrCreateProxy(targetReference,
                (stubId, handler) => brokers.Aai.MakeAuthenticationReplyHandlerProxy(stubId, handler, brokers)) as IAuthenticationReplyHandler;
            }
            else
            {
            // On the client the id is one of this side's own stubs, so the local handler is
            // returned rather than a proxy.
            var stub= ch.GetStub(targetReference);
            readRef = brokers.Aai.GetAuthenticationReplyHandlerInstance(stub);
            }
            return readRef;
        }
    }
    internal class AuthenticationReplyHandlerProxy : IAuthenticationReplyHandler, IProxy
    {
        private bool mDisposed = false;
        private ConnectionHandler mConnectionHandler;
        private readonly IInterfaceBrokers mBrokers;
        private byte mModuleId;
        public int StubId { get; }
        /// <summary>
        /// Starts at 1 for the reference that created this proxy, and the whole count is sent in
        /// the remove-ref message.
        /// </summary>
        private int mReferenceCount = 1;

        internal AuthenticationReplyHandlerProxy(int stubId, ConnectionHandler connectionHandler, IInterfaceBrokers brokers)
        {
            StubId = stubId;
            mConnectionHandler = connectionHandler;
            mBrokers = brokers;
            mModuleId = mConnectionHandler.GetModuleId("aai");
        }

        ~AuthenticationReplyHandlerProxy()
        {
            // Runs only if ReleaseReferences was not called; exceptions are swallowed because one
            // escaping a finalizer ends the process.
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
            // Set before sending so a later finalizer run does not release a second time.
            mDisposed = true;
            // Release remote references
            if (mConnectionHandler.IsConnected)
            {
            // 13 bytes: stub id, function id and reference count at 4 each, plus the 1-byte module
            // id.
            ByteStream message = mConnectionHandler.Allocate(3 * sizeof(int) + sizeof(byte));
            IntMarshaller.Encode(message.Writer, StubId, mConnectionHandler);
            ByteMarshaller.Encode(message.Writer, mModuleId, mConnectionHandler);
            IntMarshaller.Encode(message.Writer,
                (int) FunctionID.AUTHENTICATIONREPLYHANDLER__REMOVE_REF, mConnectionHandler);
            IntMarshaller.Encode(message.Writer, mReferenceCount, mConnectionHandler);

            ByteStream ret = mConnectionHandler.Send(message, true);
            mConnectionHandler.Free(ret);
            }
            // Runs even when disconnected, so the connection drops the proxy either way.
            mConnectionHandler.RemoveProxy(StubId);
        }

        public void IncreaseReferenceCount()
        {
            lock(this)
            {
                ++mReferenceCount;
            }
        }

        public void Succeeded(
            Ixvera.IFace.Userlogin.LoggedInUser info, 
            System.Collections.Generic.List<Ixvera.IFace.Aai.UserMessage> messages
            )
        {
            // Header of 9 bytes, then each argument's size is added so the buffer fits the whole
            // call.
            int dataSize = (sizeof (int)+sizeof(byte))  // Stub id and ModuleId
                            + sizeof (int); // FunctionID

            
            dataSize += Ixvera.IFace.Userlogin.LoggedInUserMarshaller.SizeOf(info);
            dataSize += UserMessageListMarshaller.SizeOf(messages);

            ByteStream bytes = mConnectionHandler.Allocate(dataSize);
            IntMarshaller.Encode(bytes.Writer, StubId, mConnectionHandler);
            ByteMarshaller.Encode(bytes.Writer, mModuleId, mConnectionHandler);
            IntMarshaller.Encode(bytes.Writer, (int) (FunctionID.AUTHENTICATIONREPLYHANDLER_SUCCEEDED), mConnectionHandler);
            Ixvera.IFace.Userlogin.LoggedInUserMarshaller.Encode(bytes.Writer, info, mConnectionHandler, mBrokers);
            UserMessageListMarshaller.Encode(bytes.Writer, messages, mConnectionHandler, mBrokers);
            

            ByteStream ret = mConnectionHandler.Send(bytes, true);
            mConnectionHandler.Free(ret);
            // Keeps the proxy reachable until Send returns, so the finalizer cannot send
            // remove-ref during the call.
            System.GC.KeepAlive(this);
        }
        public void Failed(AuthenticationFailureReason reason
            )
        {
            int dataSize = (sizeof (int)+sizeof(byte))  // Stub id and ModuleId
                            + sizeof (int); // FunctionID

            
            dataSize += AuthenticationFailureReasonMarshaller.SizeOf(reason);

            ByteStream bytes = mConnectionHandler.Allocate(dataSize);
            IntMarshaller.Encode(bytes.Writer, StubId, mConnectionHandler);
            ByteMarshaller.Encode(bytes.Writer, mModuleId, mConnectionHandler);
            IntMarshaller.Encode(bytes.Writer, (int) (FunctionID.AUTHENTICATIONREPLYHANDLER_FAILED), mConnectionHandler);
            AuthenticationFailureReasonMarshaller.Encode(bytes.Writer, reason, mConnectionHandler);

            

            ByteStream ret = mConnectionHandler.Send(bytes, true);
            mConnectionHandler.Free(ret);
            System.GC.KeepAlive(this);
        }
}
}
