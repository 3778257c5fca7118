/*
 * Passes IEditGroupMembershipReplyHandler references over an IPC connection and forwards their
 * Done call. The client's Encode sends the id of a stub wrapping its local handler, and the
 * server's Decode turns that id into an EditGroupMembershipReplyHandlerProxy. Done on that proxy
 * is sent as a message to the stub id. Releasing the proxy sends its reference count back to the
 * stub.
 */
using System;
using System.IO;

using Ixvera.Proglibs.Ipc2;

namespace Ixvera.IFace.Aai {
    public static class EditGroupMembershipReplyHandlerMarshaller {
        /// <summary>
        /// Every value is encoded as one int id, so the size is always 4.
        /// </summary>
        public static int SizeOf(IEditGroupMembershipReplyHandler value) {
            return 4;
        }

        public static void Encode(BinaryWriter toSend, IEditGroupMembershipReplyHandler editGroupMembershipReplyHandler, ConnectionHandler ch, IInterfaceBrokers brokers) {
			IProxy proxy;
			// On the server the handler must be a proxy from an earlier Decode. Writing its StubId
			// lets the client map it back to its own stub.
			if (ch.IsServer)
			{
				proxy = editGroupMembershipReplyHandler as IProxy;
				toSend.Write(proxy.StubId);
			}
			else
			{
            // On the client the handler object is the key, and the factory builds the stub through
            // the Aai broker. Only the stub's id crosses the wire.
            IStub stub = ch.GetOrCreateStub(editGroupMembershipReplyHandler, typeof(IEditGroupMembershipReplyHandler), new Func<object, int, ConnectionHandler, IStub>((object key, int id, ConnectionHandler handler) => brokers.Aai.MakeEditGroupMembershipReplyHandlerStub(
                key, id, handler, brokers, editGroupMembershipReplyHandler)));
            toSend.Write(stub.Id);
			}
		}

        public static IEditGroupMembershipReplyHandler Decode(BinaryReader data, ConnectionHandler ch, IInterfaceBrokers brokers) {
			IEditGroupMembershipReplyHandler editGroupMembershipReplyHandler = null;
			int stubId = data.ReadInt32();
			// On the server the id is wrapped in a proxy. On the client the stub is looked up by
			// id, and the broker supplies the handler instance behind it.
			if (ch.IsServer)
			{
				editGroupMembershipReplyHandler = ch.GetOrCreateProxy(stubId, new Func<int, ConnectionHandler, IProxy>((int newStubId, ConnectionHandler handler) => brokers.Aai.MakeEditGroupMembershipReplyHandlerProxy(
                    newStubId, handler, brokers))) as IEditGroupMembershipReplyHandler;
			}
			else
			{
				IStub stub = ch.GetStub(stubId);
				editGroupMembershipReplyHandler = brokers.Aai.GetEditGroupMembershipReplyHandlerInstance(stub);
			}
			return editGroupMembershipReplyHandler;
		}
    }

    internal class EditGroupMembershipReplyHandlerProxy : IEditGroupMembershipReplyHandler, IProxy {
        private bool mDisposed = false;
        private ConnectionHandler mConnectionHandler;
        private readonly IInterfaceBrokers mBrokers;
        private byte mModuleId;
        public int StubId { get; private set;}
        /// <summary>
        /// Starts at 1 for the reference this proxy was created with. ReleaseReferences sends the
        /// whole count, so after two IncreaseReferenceCount calls the message carries 3.
        /// </summary>
        private int mReferenceCount = 1;

        internal EditGroupMembershipReplyHandlerProxy(int stubId, ConnectionHandler connectionHandler, IInterfaceBrokers brokers) {
            StubId = stubId;
            mConnectionHandler = connectionHandler;
            mBrokers = brokers;
            mModuleId = mConnectionHandler.GetModuleId("aai");
        }
        ~EditGroupMembershipReplyHandlerProxy() {
			try
			{
				if (!mDisposed)
				{
					ReleaseReferences();
				}
			}
			catch (Exception)
			{
				//destructor should not throw
			}
		}
        public void ReleaseReferences() {
            // Set before sending so the finalizer skips a second release.
            mDisposed = true;
            if (mConnectionHandler.IsConnected) {
                // 13 bytes = stub id (4) + module byte (1) + function id (4) + count (4).
                ByteStream stream = mConnectionHandler.Allocate(13);
                IntMarshaller.Encode(stream.Writer, StubId, mConnectionHandler);
                ByteMarshaller.Encode(stream.Writer, mModuleId, mConnectionHandler);
                IntMarshaller.Encode(stream.Writer, (int)FunctionID.EDITGROUPMEMBERSHIPREPLYHANDLER__REMOVE_REF, mConnectionHandler);
                IntMarshaller.Encode(stream.Writer, mReferenceCount, mConnectionHandler);
                ByteStream data = mConnectionHandler.Send(stream, true);
                mConnectionHandler.Free(data);
            }
            // The proxy is unregistered even when disconnected and no message could be sent.
            mConnectionHandler.RemoveProxy(StubId);
        }

        public void IncreaseReferenceCount() {
            lock(this) {
                ++mReferenceCount;
            }
        }		

        public void Done(EditGroupMembershipResult result) {
                // 9 = stub id (4) + module byte (1) + function id (4), and the result's size is
                // added to it.
                int basicSize = 9;

                basicSize += EditGroupMembershipResultMarshaller.SizeOf(result);
                ByteStream stream = mConnectionHandler.Allocate(basicSize);
                IntMarshaller.Encode(stream.Writer, StubId, mConnectionHandler);
                ByteMarshaller.Encode(stream.Writer, mModuleId, mConnectionHandler);
                IntMarshaller.Encode(stream.Writer, (int)FunctionID.EDITGROUPMEMBERSHIPREPLYHANDLER_DONE, mConnectionHandler);
                EditGroupMembershipResultMarshaller.Encode(stream.Writer, result, mConnectionHandler);
                ByteStream data = mConnectionHandler.Send(stream, true);
                mConnectionHandler.Free(data);
                // Keeps the proxy reachable until the send returns, so the finalizer cannot
                // release the stub's references while the call is in flight.
                GC.KeepAlive(this);
        }
    }
}
