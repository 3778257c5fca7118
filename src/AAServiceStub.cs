/*
 * Server-side dispatcher for one AAService instance. Receive reads a function id from an incoming
 * request, decodes any string argument, calls the instance and writes the marshalled result into a
 * buffer sized beforehand with the marshaller's SizeOf. Reference-count requests from proxies are
 * routed through the connection handler. A connect request returns the instance itself together
 * with the server version string.
 */
using Ixvera.Proglibs.Dus;
using Ixvera.Proglibs.Ipc2;

namespace Ixvera.IFace.Aai
{	
	internal class AAServiceStub : IStub
	{
		private readonly byte mModuleId;
		private readonly ConnectionHandler mConnection;
		private readonly IInterfaceBrokers mBrokers;
		/// <summary>
		/// Sent after the instance in the reply to a connect request.
		/// </summary>
		private const string SERVER_VERSION = "10.0.0";
		private int mReferenceCount = 1;
		
		internal AAServiceStub(object key, int id, ConnectionHandler ch, IInterfaceBrokers brokers, IAAService instance)
		{
			mModuleId = ch.GetModuleId("aai");
			Key = key;
			Id = id;
			mConnection = ch;
			mBrokers = brokers;
			Instance = instance;
		}
		
		internal IAAService Instance { get;}

		public int Id { get; }
		public object Key { get; }

		public bool LogCall(int methodId)
		{
			return true;
		}
		
		public ByteStream Receive(ByteStream data, ConnectionHandler ch)
		{
			ByteStream resultStream = null;
			// The leading byte is read and discarded; the function id follows it.
			ByteMarshaller.Decode(data.Reader, ch);
			int intMethodId = IntMarshaller.Decode(data.Reader, ch);
			FunctionID methodId = (FunctionID) intMethodId;

			switch (methodId)
			{
				case FunctionID.AASERVICE__CONNECT:
					
					int resultSize = 0;
					resultSize += AAServiceMarshaller.SizeOf(Instance);
					resultSize += StringMarshaller.SizeOf(SERVER_VERSION);
					// Sized for the instance plus the version string, so both fit in one buffer.
					resultStream = ch.Allocate(resultSize);
					ch.Free(data);
					
					AAServiceMarshaller.Encode(resultStream.Writer, Instance, ch, mBrokers);
					StringMarshaller.Encode(resultStream.Writer, SERVER_VERSION, ch);
					
					break;
				case FunctionID.AASERVICE__REMOVE_REF:
					
					// The count must be read before data is freed below.
					int amount = IntMarshaller.Decode(data.Reader, ch);
					
					DecreaseReferenceCountLocked(amount);
					
					resultStream = ch.Allocate(0);
					ch.Free(data);
					
					break;
				case FunctionID.AASERVICE_REGISTER_CLIENT:
					
					string name = StringMarshaller.Decode(data.Reader, ch);
					// The request buffer is released once its only argument is decoded, before the
					// instance runs.
					ch.Free(data);
					IServerSession returnValue = Instance.RegisterClient(name);
					
					int resultSize1 = 0;
					resultSize1 += ServerSessionMarshaller.SizeOf(returnValue);
					resultStream = ch.Allocate(resultSize1);
					ServerSessionMarshaller.Encode(resultStream.Writer, returnValue, ch, mBrokers);
					
					break;
				case FunctionID.AASERVICE_GET_SETTINGS_SERVER:
					
					string name1 = StringMarshaller.Decode(data.Reader, ch);
					ch.Free(data);
					ISettings returnValue1 = Instance.GetSettingsServer(name1);
					
					int resultSize2 = 0;
					resultSize2 += SettingsMarshaller.SizeOf(returnValue1);
					resultStream = ch.Allocate(resultSize2);
					SettingsMarshaller.Encode(resultStream.Writer, returnValue1, ch, mBrokers);
					
					break;
				default:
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
			// The count may reach zero but not go below it, so 1 minus a REMOVE_REF of 2 fails the
			// assert.
			Dus.Assert(mReferenceCount >= 0, "Negative reference count");
			return mReferenceCount;
		}
		
		private void DecreaseReferenceCountLocked(int amount)
		{
			// Passes the decrement to the connection handler together with the interface type
			// instead of changing the count here.
			mConnection.DecreaseStubReferenceCount(this, amount, typeof(IAAService));
		}

	}
}
