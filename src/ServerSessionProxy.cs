using System;
using Ixvera.Proglibs.Dus;
using Ixvera.Proglibs.Ipc2;

namespace Ixvera.IFace.Aai 
{
	internal class ServerSessionProxy : IServerSession , IProxy
	{
		private bool mDisposed = false;
		private ConnectionHandler mConnectionHandler = null;
		private readonly IInterfaceBrokers mBrokers;
		private byte mModuleId;
		public int StubId { get; }
		/// <summary>
		/// One reference at creation, raised under lock by IncreaseReferenceCount each time the
		/// same proxy is handed out again.
		/// </summary>
		private int mReferenceCount = 1;
		
		internal ServerSessionProxy(int stubId, ConnectionHandler connectionHandler, IInterfaceBrokers brokers)
		{
			StubId = stubId;
			mConnectionHandler = connectionHandler;
			mBrokers = brokers;
			// The module id for "aai" is looked up once and written into every request header.
			mModuleId= mConnectionHandler.GetModuleId("aai");
		}

		~ServerSessionProxy()
		{
			try 
			{
				// The flag stops a second release if ReleaseReferences was already called.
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
			mDisposed = true;
			// Without a live connection no REMOVE_REF is sent; only the local proxy entry is
			// removed.
			if (mConnectionHandler.IsConnected)
			{
				// 9 header bytes plus the 4-byte reference count make 13.
				ByteStream toSend = mConnectionHandler.Allocate(13);
				IntMarshaller.Encode(toSend.Writer, StubId, mConnectionHandler);
				ByteMarshaller.Encode(toSend.Writer, mModuleId, mConnectionHandler);
				IntMarshaller.Encode(toSend.Writer, (int) FunctionID.SERVERSESSION__REMOVE_REF, mConnectionHandler);
				// Sends the full count, so a proxy with one IncreaseReferenceCount sends 2 and the
				// stub drops both references at once.
				IntMarshaller.Encode(toSend.Writer, mReferenceCount, mConnectionHandler);
				ByteStream data = mConnectionHandler.Send(toSend, true);
				mConnectionHandler.Free(data);
			}
			mConnectionHandler.RemoveProxy(StubId);
		}

		public void IncreaseReferenceCount()
		{
			// Locking on the proxy serialises concurrent increments.
			lock(this)
			{
				++mReferenceCount;
			}
		}

		public void Unregister()
		{
			
			// No arguments, so the request is just the header.
			const int argSize = 9;
			ByteStream stream = mConnectionHandler.Allocate(argSize);
			IntMarshaller.Encode(stream.Writer, StubId, mConnectionHandler);
			ByteMarshaller.Encode(stream.Writer, mModuleId, mConnectionHandler);
			IntMarshaller.Encode(stream.Writer, (int) FunctionID.SERVERSESSION_UNREGISTER, mConnectionHandler);
			// The reply carries no data, so there is no null check before it is freed.
			ByteStream returnValueData = mConnectionHandler.Send(stream, true);
			mConnectionHandler.Free(returnValueData);
			// Keeps the proxy alive until the call returns; otherwise the finalizer could send
			// REMOVE_REF for this stub while the request is still outstanding.
			GC.KeepAlive(this);
		}
		public IPasswordHandler GetPasswordHandler()
		{
			
			const int argSize = 9;
			ByteStream stream = mConnectionHandler.Allocate(argSize);
			IntMarshaller.Encode(stream.Writer, StubId, mConnectionHandler);
			ByteMarshaller.Encode(stream.Writer, mModuleId, mConnectionHandler);
			IntMarshaller.Encode(stream.Writer, (int) FunctionID.SERVERSESSION_GET_PASSWORD_HANDLER, mConnectionHandler);
			ByteStream returnValueData = mConnectionHandler.Send(stream, true);
			// A null reply means the connection dropped, and the assert reports that instead of
			// decoding.
			Dus.Assert(returnValueData != null, "The connection was lost unexpectedly during method call but '" + "ServerSession.GetPasswordHandler" + "' has a return value or out params!");
			// The marshaller reads the id from the reply and resolves it to a proxy through the
			// connection handler.
			IPasswordHandler returnValue = PasswordHandlerMarshaller.Decode(returnValueData.Reader, mConnectionHandler, mBrokers);
			mConnectionHandler.Free(returnValueData);
			GC.KeepAlive(this);
			return returnValue;
		}
		public IUsersAndGroupsServer GetUsersAndGroupsServer()
		{
			
			const int argSize = 9;
			ByteStream stream = mConnectionHandler.Allocate(argSize);
			IntMarshaller.Encode(stream.Writer, StubId, mConnectionHandler);
			ByteMarshaller.Encode(stream.Writer, mModuleId, mConnectionHandler);
			IntMarshaller.Encode(stream.Writer, (int) FunctionID.SERVERSESSION_GET_USERS_AND_GROUPS_SERVER, mConnectionHandler);
			ByteStream returnValueData = mConnectionHandler.Send(stream, true);
			Dus.Assert(returnValueData != null, "The connection was lost unexpectedly during method call but '" + "ServerSession.GetUsersAndGroupsServer" + "' has a return value or out params!");
			// Same request and reply sequence as GetPasswordHandler; only the function id and the
			// marshaller differ.
			IUsersAndGroupsServer returnValue = UsersAndGroupsServerMarshaller.Decode(returnValueData.Reader, mConnectionHandler, mBrokers);
			mConnectionHandler.Free(returnValueData);
			GC.KeepAlive(this);
			return returnValue;
		}
		public IClusterSecurityServer GetClusterSecurityServer()
		{
			
			const int argSize = 9;
			ByteStream stream = mConnectionHandler.Allocate(argSize);
			IntMarshaller.Encode(stream.Writer, StubId, mConnectionHandler);
			ByteMarshaller.Encode(stream.Writer, mModuleId, mConnectionHandler);
			IntMarshaller.Encode(stream.Writer, (int) FunctionID.SERVERSESSION_GET_CLUSTER_SECURITY_SERVER, mConnectionHandler);
			ByteStream returnValueData = mConnectionHandler.Send(stream, true);
			Dus.Assert(returnValueData != null, "The connection was lost unexpectedly during method call but '" + "ServerSession.GetClusterSecurityServer" + "' has a return value or out params!");
			IClusterSecurityServer returnValue = ClusterSecurityServerMarshaller.Decode(returnValueData.Reader, mConnectionHandler, mBrokers);
			mConnectionHandler.Free(returnValueData);
			GC.KeepAlive(this);
			return returnValue;
		}
		public IEmailAddressServer GetEmailAddressServer()
		{
			
			const int argSize = 9;
			ByteStream stream = mConnectionHandler.Allocate(argSize);
			IntMarshaller.Encode(stream.Writer, StubId, mConnectionHandler);
			ByteMarshaller.Encode(stream.Writer, mModuleId, mConnectionHandler);
			IntMarshaller.Encode(stream.Writer, (int) FunctionID.SERVERSESSION_GET_EMAIL_ADDRESS_SERVER, mConnectionHandler);
			ByteStream returnValueData = mConnectionHandler.Send(stream, true);
			Dus.Assert(returnValueData != null, "The connection was lost unexpectedly during method call but '" + "ServerSession.GetEmailAddressServer" + "' has a return value or out params!");
			IEmailAddressServer returnValue = EmailAddressServerMarshaller.Decode(returnValueData.Reader, mConnectionHandler, mBrokers);
			mConnectionHandler.Free(returnValueData);
			GC.KeepAlive(this);
			return returnValue;
		}
		public IDomainConfigurator GetDomainConfigurator()
		{
			
			const int argSize = 9;
			ByteStream stream = mConnectionHandler.Allocate(argSize);
			IntMarshaller.Encode(stream.Writer, StubId, mConnectionHandler);
			ByteMarshaller.Encode(stream.Writer, mModuleId, mConnectionHandler);
			IntMarshaller.Encode(stream.Writer, (int) FunctionID.SERVERSESSION_GET_DOMAIN_CONFIGURATOR, mConnectionHandler);
			ByteStream returnValueData = mConnectionHandler.Send(stream, true);
			Dus.Assert(returnValueData != null, "The connection was lost unexpectedly during method call but '" + "ServerSession.GetDomainConfigurator" + "' has a return value or out params!");
			IDomainConfigurator returnValue = DomainConfiguratorMarshaller.Decode(returnValueData.Reader, mConnectionHandler, mBrokers);
			mConnectionHandler.Free(returnValueData);
			GC.KeepAlive(this);
			return returnValue;
		}
		public IHotfolderServer GetHotfolderServer()
		{
			
			const int argSize = 9;
			ByteStream stream = mConnectionHandler.Allocate(argSize);
			IntMarshaller.Encode(stream.Writer, StubId, mConnectionHandler);
			ByteMarshaller.Encode(stream.Writer, mModuleId, mConnectionHandler);
			IntMarshaller.Encode(stream.Writer, (int) FunctionID.SERVERSESSION_GET_HOTFOLDER_SERVER, mConnectionHandler);
			ByteStream returnValueData = mConnectionHandler.Send(stream, true);
			Dus.Assert(returnValueData != null, "The connection was lost unexpectedly during method call but '" + "ServerSession.GetHotfolderServer" + "' has a return value or out params!");
			IHotfolderServer returnValue = HotfolderServerMarshaller.Decode(returnValueData.Reader, mConnectionHandler, mBrokers);
			mConnectionHandler.Free(returnValueData);
			GC.KeepAlive(this);
			return returnValue;
		}
	}
}
