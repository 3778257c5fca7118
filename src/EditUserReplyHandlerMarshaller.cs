/*
 * Carries IEditUserReplyHandler references across an IPC connection and relays their Done call. A
 * client-side handler is wrapped in a stub whose id is sent. The server decodes that id into an
 * EditUserReplyHandlerProxy, whose Done writes a message to the same id. Releasing or finalizing
 * the proxy sends its reference count back so the stub's count can drop.
 */
using System;
using System.IO;

using Ixvera.Proglibs.Ipc2;

namespace Ixvera.IFace.Aai {
    public static class EditUserReplyHandlerMarshaller {
        /// <summary>
        /// The wire form is always a single int id, hence 4.
        /// </summary>
        public static int SizeOf(IEditUserReplyHandler value) {
            return 4;
        }

        public static void Encode(BinaryWriter toSend, IEditUserReplyHandler editUserReplyHandler, ConnectionHandler ch, IInterfaceBrokers brokers) {
			IProxy proxy;
			// On the server the value must be a proxy obtained from Decode, and its StubId is
			// written so the client finds its own stub again.
			if (ch.IsServer)
			{
				proxy = editUserReplyHandler as IProxy;
				toSend.Write(proxy.StubId);
			}
			else
			{
            // On the client the handler object keys the stub, which the factory builds via the Aai
            // broker, and the stub id is written.
            IStub stub = ch.GetOrCreateStub(editUserReplyHandler, typeof(IEditUserReplyHandler), new Func<object, int, ConnectionHandler, IStub>((object key, int id, ConnectionHandler handler) => brokers.Aai.MakeEditUserReplyHandlerStub(key, id,
                handler, brokers, editUserReplyHandler)));
            toSend.Write(stub.Id);
			}
		}

        public static IEditUserReplyHandler Decode(BinaryReader data, ConnectionHandler ch, IInterfaceBrokers brokers) {
			IEditUserReplyHandler editUserReplyHandler = null;
			int stubId = data.ReadInt32();
			// The id read here is interpreted the opposite way from Encode: as a proxy on the
			// server, and on the client as a stub lookup plus the broker's instance.
			if (ch.IsServer)
			{
				editUserReplyHandler = ch.GetOrCreateProxy(stubId, new Func<int, ConnectionHandler, IProxy>((int newStubId, ConnectionHandler handler) => brokers.Aai.MakeEditUserReplyHandlerProxy(newStubId, handler, brokers)))
                    as IEditUserReplyHandler;
			}
			else
			{
				IStub stub = ch.GetStub(stubId);
				editUserReplyHandler = brokers.Aai.GetEditUserReplyHandlerInstance(stub);
			}
			return editUserReplyHandler;
		}
    }

    internal class EditUserReplyHandlerProxy : IEditUserReplyHandler, IProxy {
        private bool mDisposed = false;
        private ConnectionHandler mConnectionHandler;
        private readonly IInterfaceBrokers mBrokers;
        private byte mModuleId;
        public int StubId { get; private set;}
        /// <summary>
        /// One reference is held from construction. Each IncreaseReferenceCount adds one under
        /// lock(this), and ReleaseReferences reports the total in one message.
        /// </summary>
        private int mReferenceCount = 1;

        internal EditUserReplyHandlerProxy(int stubId, ConnectionHandler connectionHandler, IInterfaceBrokers brokers) {
            StubId = stubId;
            mConnectionHandler = connectionHandler;
            mBrokers = brokers;
            mModuleId = mConnectionHandler.GetModuleId("aai");
        }
        ~EditUserReplyHandlerProxy() {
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
            // Marked first, so a later finalizer run does not release again.
            mDisposed = true;
            if (mConnectionHandler.IsConnected) {
                // 13 = 4 + 1 + 4 + 4: stub id, module byte, function id and the count.
                ByteStream stream = mConnectionHandler.Allocate(13);
                IntMarshaller.Encode(stream.Writer, StubId, mConnectionHandler);
                ByteMarshaller.Encode(stream.Writer, mModuleId, mConnectionHandler);
                IntMarshaller.Encode(stream.Writer, (int)FunctionID.EDITUSERREPLYHANDLER__REMOVE_REF, mConnectionHandler);
                IntMarshaller.Encode(stream.Writer, mReferenceCount, mConnectionHandler);
                ByteStream data = mConnectionHandler.Send(stream, true);
                mConnectionHandler.Free(data);
            }
            mConnectionHandler.RemoveProxy(StubId);
        }

        public void IncreaseReferenceCount() {
            lock(this) {
                ++mReferenceCount;
            }
        }		

        public void Done(EditUserResult result) {
                // The fixed 9-byte header is stub id, module byte and function id, followed by the
                // encoded result.
                int basicSize = 9;

                basicSize += EditUserResultMarshaller.SizeOf(result);
                ByteStream stream = mConnectionHandler.Allocate(basicSize);
                IntMarshaller.Encode(stream.Writer, StubId, mConnectionHandler);
                ByteMarshaller.Encode(stream.Writer, mModuleId, mConnectionHandler);
                IntMarshaller.Encode(stream.Writer, (int)FunctionID.EDITUSERREPLYHANDLER_DONE, mConnectionHandler);
                EditUserResultMarshaller.Encode(stream.Writer, result, mConnectionHandler);
                ByteStream data = mConnectionHandler.Send(stream, true);
                mConnectionHandler.Free(data);
                // Prevents finalization, and so ReleaseReferences, while Done is still sending.
                GC.KeepAlive(this);
        }
    }
}
