using System;
using Ixvera.Proglibs.Dus;
using Ixvera.Proglibs.Ipc2;

namespace Ixvera.IFace.Aai 
{
	internal class AAServiceProxy : IAAService , IProxy
	{
		private bool mDisposed = false;
		private ConnectionHandler mConnectionHandler = null;
		private readonly IInterfaceBrokers mBrokers;
		private byte mModuleId;
		public int StubId { get; }
		/// <summary>
		/// Starts at 1 for the reference that created the proxy. ReleaseReferences sends this whole
		/// count, so a proxy handed out three times sends 3 in one REMOVE_REF message.
		/// </summary>
		private int mReferenceCount = 1;
		
		internal AAServiceProxy(int stubId, ConnectionHandler connectionHandler, IInterfaceBrokers brokers)
		{
			StubId = stubId;
			mConnectionHandler = connectionHandler;
			mBrokers = brokers;
			mModuleId= mConnectionHandler.GetModuleId("aai");
		}

		~AAServiceProxy()
		{
			try 
			{
				if (!mDisposed)
				{
					ReleaseReferences();
				}
			}
			catch (Exception)
			{
				// Swallow the exception since it is not allowed to throw in finalizer.
			}
		}

		public void ReleaseReferences()
		{
			// Set first so the finalizer skips a second release after an explicit call.
			mDisposed = true;
			if (mConnectionHandler.IsConnected)
			{
				// 13 bytes are the 9-byte call header (4-byte stub id, 1-byte module id, 4-byte
				// function id) plus the 4-byte count.
				ByteStream toSend = mConnectionHandler.Allocate(13);
				IntMarshaller.Encode(toSend.Writer, StubId, mConnectionHandler);
				ByteMarshaller.Encode(toSend.Writer, mModuleId, mConnectionHandler);
				IntMarshaller.Encode(toSend.Writer, (int) FunctionID.AASERVICE__REMOVE_REF, mConnectionHandler);
				IntMarshaller.Encode(toSend.Writer, mReferenceCount, mConnectionHandler);
				ByteStream data = mConnectionHandler.Send(toSend, true);
				mConnectionHandler.Free(data);
			}
			// Runs even when disconnected, so the handler forgets the proxy although no message
			// went out.
			mConnectionHandler.RemoveProxy(StubId);
		}

		public void IncreaseReferenceCount()
		{
			lock(this)
			{
				++mReferenceCount;
			}
		}

		public ConnectionHandler GetConnectionHandler()
		{
			return mConnectionHandler;
		}
		public IServerSession RegisterClient(string name)
		{
			
			// 9 bytes for the call header; the encoded size of the name is added next.
			int argSize = 9;
			argSize += StringMarshaller.SizeOf(name);
			ByteStream stream = mConnectionHandler.Allocate(argSize);
			IntMarshaller.Encode(stream.Writer, StubId, mConnectionHandler);
			ByteMarshaller.Encode(stream.Writer, mModuleId, mConnectionHandler);
			IntMarshaller.Encode(stream.Writer, (int) FunctionID.AASERVICE_REGISTER_CLIENT, mConnectionHandler);
			StringMarshaller.Encode(stream.Writer, name, mConnectionHandler);
			ByteStream returnValueData = mConnectionHandler.Send(stream, true);
			Dus.Assert(returnValueData != null, "The connection was lost unexpectedly during method call but '" + "AAService.RegisterClient" + "' has a return value or out params!");
			IServerSession returnValue = ServerSessionMarshaller.Decode(returnValueData.Reader, mConnectionHandler, mBrokers);
			mConnectionHandler.Free(returnValueData);
			// Keeps the proxy reachable until the reply is decoded, so the finalizer cannot
			// release the remote reference while the call is still running.
			GC.KeepAlive(this);
			return returnValue;
		}
		public ISettings GetSettingsServer(string name)
		{
			
			int argSize = 9;
			argSize += StringMarshaller.SizeOf(name);
			ByteStream stream = mConnectionHandler.Allocate(argSize);
			IntMarshaller.Encode(stream.Writer, StubId, mConnectionHandler);
			ByteMarshaller.Encode(stream.Writer, mModuleId, mConnectionHandler);
			IntMarshaller.Encode(stream.Writer, (int) FunctionID.AASERVICE_GET_SETTINGS_SERVER, mConnectionHandler);
			StringMarshaller.Encode(stream.Writer, name, mConnectionHandler);
			ByteStream returnValueData = mConnectionHandler.Send(stream, true);
			Dus.Assert(returnValueData != null, "The connection was lost unexpectedly during method call but '" + "AAService.GetSettingsServer" + "' has a return value or out params!");
			ISettings returnValue = SettingsMarshaller.Decode(returnValueData.Reader, mConnectionHandler, mBrokers);
			mConnectionHandler.Free(returnValueData);
			GC.KeepAlive(this);
			return returnValue;
		}

	}
}
