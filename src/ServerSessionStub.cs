/*
 * Server-side dispatcher for one server session: Receive maps the function id of each request to a
 * call on the wrapped instance and returns a buffer holding the encoded result. None of the
 * session methods take arguments, so each case frees the request at once, calls the instance and
 * writes the marshalled returned object. REMOVE_REF instead reads a count and hands the decrement
 * to the connection handler.
 */
using Ixvera.Proglibs.Dus;
using Ixvera.Proglibs.Ipc2;

namespace Ixvera.IFace.Aai
{
	internal class ServerSessionStub : IStub
	{
		private readonly byte mModuleId;
		private readonly ConnectionHandler mConnection;
		private readonly IInterfaceBrokers mBrokers;
		/// <summary>
		/// Starts at 1; proxies return their accumulated references through REMOVE_REF.
		/// </summary>
		private int mReferenceCount = 1;
		
		internal ServerSessionStub(object key, int id, ConnectionHandler ch, IInterfaceBrokers brokers, IServerSession instance)
		{
			mModuleId = ch.GetModuleId("aai");
			Key = key;
			Id = id;
			mConnection = ch;
			mBrokers = brokers;
			Instance = instance;
		}
		
		internal IServerSession Instance { get;}

		public int Id { get; }
		public object Key { get; }

		public bool LogCall(int methodId)
		{
			// Every method id is reported as loggable.
			return true;
		}
		
		public ByteStream Receive(ByteStream data, ConnectionHandler ch)
		{
			ByteStream resultStream = null;
			// The first byte is read and discarded; the function id comes next.
			ByteMarshaller.Decode(data.Reader, ch);
			int intMethodId = IntMarshaller.Decode(data.Reader, ch);
			FunctionID methodId = (FunctionID) intMethodId;

			switch (methodId)
			{
				case FunctionID.SERVERSESSION__REMOVE_REF:
					
					// Read before data is freed; it is the only argument on this path.
					int amount = IntMarshaller.Decode(data.Reader, ch);
					
					DecreaseReferenceCountLocked(amount);
					
					// A zero-length reply is still returned to answer the request.
					resultStream = ch.Allocate(0);
					ch.Free(data);
					
					break;
				case FunctionID.SERVERSESSION_UNREGISTER:
					
					// Freed before the call, since Unregister has no arguments to read.
					ch.Free(data);
					Instance.Unregister();
					int resultSize = 0;
					// Unregister returns nothing, so the reply is empty.
					resultStream = ch.Allocate(resultSize);
					
					break;
				case FunctionID.SERVERSESSION_GET_PASSWORD_HANDLER:
					
					ch.Free(data);
					IPasswordHandler returnValue = Instance.GetPasswordHandler();
					
					int resultSize1 = 0;
					// The buffer is sized from the marshaller before Encode writes into it.
					resultSize1 += PasswordHandlerMarshaller.SizeOf(returnValue);
					resultStream = ch.Allocate(resultSize1);
					PasswordHandlerMarshaller.Encode(resultStream.Writer, returnValue, ch, mBrokers);
					
					break;
				case FunctionID.SERVERSESSION_GET_USERS_AND_GROUPS_SERVER:
					
					ch.Free(data);
					IUsersAndGroupsServer returnValue1 = Instance.GetUsersAndGroupsServer();
					
					int resultSize2 = 0;
					resultSize2 += UsersAndGroupsServerMarshaller.SizeOf(returnValue1);
					resultStream = ch.Allocate(resultSize2);
					UsersAndGroupsServerMarshaller.Encode(resultStream.Writer, returnValue1, ch, mBrokers);
					
					break;
				case FunctionID.SERVERSESSION_GET_CLUSTER_SECURITY_SERVER:
					
					ch.Free(data);
					IClusterSecurityServer returnValue2 = Instance.GetClusterSecurityServer();
					
					int resultSize3 = 0;
					resultSize3 += ClusterSecurityServerMarshaller.SizeOf(returnValue2);
					resultStream = ch.Allocate(resultSize3);
					ClusterSecurityServerMarshaller.Encode(resultStream.Writer, returnValue2, ch, mBrokers);
					
					break;
				case FunctionID.SERVERSESSION_GET_EMAIL_ADDRESS_SERVER:
					
					ch.Free(data);
					IEmailAddressServer returnValue3 = Instance.GetEmailAddressServer();
					
					int resultSize4 = 0;
					resultSize4 += EmailAddressServerMarshaller.SizeOf(returnValue3);
					resultStream = ch.Allocate(resultSize4);
					EmailAddressServerMarshaller.Encode(resultStream.Writer, returnValue3, ch, mBrokers);
					
					break;
				case FunctionID.SERVERSESSION_GET_DOMAIN_CONFIGURATOR:
					
					ch.Free(data);
					IDomainConfigurator returnValue4 = Instance.GetDomainConfigurator();
					
					int resultSize5 = 0;
					resultSize5 += DomainConfiguratorMarshaller.SizeOf(returnValue4);
					resultStream = ch.Allocate(resultSize5);
					DomainConfiguratorMarshaller.Encode(resultStream.Writer, returnValue4, ch, mBrokers);
					
					break;
				case FunctionID.SERVERSESSION_GET_HOTFOLDER_SERVER:
					
					ch.Free(data);
					IHotfolderServer returnValue5 = Instance.GetHotfolderServer();
					
					int resultSize6 = 0;
					resultSize6 += HotfolderServerMarshaller.SizeOf(returnValue5);
					resultStream = ch.Allocate(resultSize6);
					HotfolderServerMarshaller.Encode(resultStream.Writer, returnValue5, ch, mBrokers);
					
					break;
				default:
					// Unknown function ids are reported through Dus.Fatal.
					Dus.Fatal("Unsupported method: " + intMethodId);
					break;
			}

			return resultStream;
		}

		public void IncreaseReferenceCount()
		{
			++mReferenceCount;
		}

		public int DecreaseReferenceCount(int amount)
		{
			mReferenceCount -= amount;
			// The count may reach zero but not go below it: 1 minus 1 passes, 1 minus 2 asserts.
			Dus.Assert(mReferenceCount >= 0, "Negative reference count");
			return mReferenceCount;
		}
		
		private void DecreaseReferenceCountLocked(int amount)
		{
			// Hands the change to the connection handler with this stub and its interface type
			// rather than editing the count directly.
			mConnection.DecreaseStubReferenceCount(this, amount, typeof(IServerSession));
		}

	}
}
