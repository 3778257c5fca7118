using System.Collections.Generic;
using Ixvera.Proglibs.Dus;
using Ixvera.Proglibs.Ipc2;

using ChangePasswordFailureReasonD_List = System.Collections.Generic.List<Ixvera.IFace.Aai.ChangePasswordFailureReason>;
using UserMessageList = System.Collections.Generic.List<Ixvera.IFace.Aai.UserMessage>;

namespace Ixvera.IFace.Aai
{
	/// <summary>
	/// Stub for IChangePasswordReplyHandler.
	/// </summary>
	internal class ChangePasswordReplyHandlerStub : IStub
	{
		/// <summary>
		/// Creates a new stub.
		/// </summary>
		/// <param name="key">Key.</param>
		/// <param name="id">Id.</param>
		/// <param name="ch">Connection handler.</param>
		/// <param name="brokers">Interface brokers.</param>
		/// <param name="instance">Instance.</param>
		internal ChangePasswordReplyHandlerStub(object key, int id, ConnectionHandler ch, IInterfaceBrokers brokers, IChangePasswordReplyHandler instance)
		{
			mModuleId = ch.GetModuleId("aai");
			Key = key;
			Id = id;
			mConnection = ch;
			mBrokers = brokers;
			Instance = instance;
		}

		/// <summary>
		/// Instance being stubbed.
		/// </summary>
		internal IChangePasswordReplyHandler Instance
		{
			get;
		}

		/// <summary>
		/// Stub Id
		/// </summary>
		public int Id
		{
			get;
		}

		/// <summary>
		/// Key for local stub.
		/// </summary>
		public object Key
		{
			get;
		}

		/// <summary>
		/// Whether to log the call.
		/// </summary>
		/// <param name="methodId">Method ID</param>
		/// <returns>True if should be logged, otherwise false.</returns>
		public bool LogCall(int methodId)
		{
			return true;
		}

		/// <summary>
		/// Receive a message.
		/// </summary>
		/// <param name="data">Incoming data.</param>
		/// <param name="ch">Connection handler.</param>
		/// <returns>Outgoing data.</returns>
		public ByteStream Receive(ByteStream data, ConnectionHandler ch)
		{
			ByteStream result = null;

			// The leading byte is read and discarded so the reader is positioned at the method id.
			ByteMarshaller.Decode(data.Reader, ch);
			int methodId = IntMarshaller.Decode(data.Reader, ch);
			FunctionID functionID = (FunctionID)methodId;

			switch (functionID)
			{
				// Releasing a reference goes through the connection rather than changing the count
				// directly, so the connection decides when the stub is dropped.
				case FunctionID.CHANGEPASSWORDREPLYHANDLER__REMOVE_REF:
					{
						int amount = IntMarshaller.Decode(data.Reader, ch);
						DecreaseReferenceCountLocked(amount);
						// Every handled call answers with an empty buffer, since these
						// notifications return no value.
						result = ch.Allocate(0);
						ch.Free(data);
						break;
					}

				case FunctionID.CHANGEPASSWORDREPLYHANDLER_SUCCEEDED:
					{
						// Arguments are decoded before the incoming buffer is freed, and the
						// buffer is freed before calling the handler, so it is not held during a
						// possibly slow callback.
						UserMessageList messages = UserMessageListMarshaller.Decode(data.Reader, ch, mBrokers);
						ch.Free(data);
						Instance.Succeeded(messages);
						int size = 0;
						result = ch.Allocate(size);
						break;
					}

				case FunctionID.CHANGEPASSWORDREPLYHANDLER_FAILED:
					{
						ChangePasswordFailureReason failureReason = ChangePasswordFailureReasonMarshaller.Decode(data.Reader, ch);
						ch.Free(data);
						Instance.Failed(failureReason);
						int size = 0;
						result = ch.Allocate(size);
						break;
					}

				default:
					// An unknown method id is treated as fatal; the result stays null and the
					// incoming buffer is not freed on this path.
					Dus.Fatal("Unsupported method: " + methodId);
					break;
			}

			return result;
		}

		/// <summary>
		/// Increase the reference count.
		/// </summary>
		public void IncreaseReferenceCount()
		{
			mReferenceCount++;
		}

		/// <summary>
		/// Decrease the reference count.
		/// </summary>
		/// <param name="amount">Amount to decrease by.</param>
		/// <returns>Current reference count.</returns>
		public int DecreaseReferenceCount(int amount)
		{
			mReferenceCount -= amount;
			// The count starts at one for the reference that created the stub; releasing more than
			// were taken trips this assertion.
			Dus.Assert(mReferenceCount >= 0, "Negative reference count");
			return mReferenceCount;
		}

		/// <summary>
		/// Decrease the reference count.
		/// </summary>
		/// <param name="amount">Amount to decrease by.</param>
		private void DecreaseReferenceCountLocked(int amount)
		{
			mConnection.DecreaseStubReferenceCount(this, amount, typeof(IChangePasswordReplyHandler));
		}

		private readonly byte mModuleId;
		private readonly ConnectionHandler mConnection;
		private readonly IInterfaceBrokers mBrokers;
		private int mReferenceCount = 1;
	}
}
