/*
 * Dispatches calls that arrive for a client-side IEditUserReplyHandler stub onto the wrapped
 * instance, and keeps the stub's count of remote references. A REMOVE_REF call lowers that count
 * by the amount a released proxy sends. A DONE call decodes an EditUserResult and passes it to
 * Done.
 */
using System;
using System.Runtime.CompilerServices;

using Ixvera.Proglibs.Ipc2;

namespace Ixvera.IFace.Aai {
	internal class EditUserReplyHandlerStub : IStub {
		private readonly byte mModuleId;
		private readonly ConnectionHandler mConnection;
		private readonly IInterfaceBrokers mBrokers;
		private int mReferenceCount = 1;

		internal EditUserReplyHandlerStub(object key, int id, ConnectionHandler ch,
		IInterfaceBrokers brokers, IEditUserReplyHandler instance) {
			mModuleId = ch.GetModuleId("aai");
			Key = key;
			Id = id;
			mConnection = ch;
			mBrokers = brokers;
			Instance = instance;
		}

		internal IEditUserReplyHandler Instance { get; private set; }
		public int Id { get; private set; }
		public object Key { get; private set; }

		public bool LogCall(int methodId)
		{
			bool logCall = true;
			return logCall;
		}

		public ByteStream Receive(ByteStream data, ConnectionHandler ch) {
			ByteStream retVal = null;
			// The module byte precedes the function id, as the proxy writes them.
			System.Byte localModuleId = ByteMarshaller.Decode(data.Reader, ch);
			System.Int32 localFunctionId = IntMarshaller.Decode(data.Reader, ch);
			FunctionID id = (FunctionID)localFunctionId;
			switch (id) {
				case FunctionID.EDITUSERREPLYHANDLER__REMOVE_REF: {
					System.Int32 amount = IntMarshaller.Decode(data.Reader, ch);
					DecreaseReferenceCountLocked(amount);
					// A zero-size reply is the only answer to a release.
					retVal = ch.Allocate(0);
					ch.Free(data);
				}
				break;

				case FunctionID.EDITUSERREPLYHANDLER_DONE: {
					EditUserResult _result = EditUserResultMarshaller.Decode(data.Reader, ch);
					// Freed right after decoding, so Done runs without the request buffer.
					ch.Free(data);
					Instance.Done(_result);
					{
						int sizenr = 0;
						retVal = ch.Allocate(sizenr);
					}
				}
				break;

				default:
					// If Fatal returns, no reply buffer is produced.
					Ixvera.Proglibs.Dus.Dus.Fatal("Unsupported method: " + localFunctionId, "DUS", "C:\\agent01\\_work\\5\\b\\Release_x64\\interfaces\\InterMediates\\aai.ifcodegen\\generated\\cs2\\aai\\csharp2\\src\\EditUserReplyHandlerStub.cs", 85, "Receive");
					break;
			}
			return retVal;
		}

		public void IncreaseReferenceCount() {
			mReferenceCount++;
		}
		public int DecreaseReferenceCount(int amount)	{
			// Returns what is left. For example, 2 minus 1 leaves 1, and a result below 0 fails
			// the assert.
			mReferenceCount -= amount;
			Ixvera.Proglibs.Dus.Dus.Assert(mReferenceCount >= 0, "Negative reference count", "DUS", "C:\\agent01\\_work\\5\\b\\Release_x64\\interfaces\\InterMediates\\aai.ifcodegen\\generated\\cs2\\aai\\csharp2\\src\\EditUserReplyHandlerStub.cs", 103, "DecreaseReferenceCount");
			return mReferenceCount;
		}
		private void DecreaseReferenceCountLocked(int amount) {
			// The connection performs the decrement, given this stub and the interface type.
			mConnection.DecreaseStubReferenceCount(this, amount, typeof(IEditUserReplyHandler));
		}
	}
}
