/*
 * Receives callbacks for an IGetEmailAddressesReplyHandler on a connection and forwards them to
 * the local handler held in Instance. Receive reads the module byte and function id, decodes
 * either a DomainOperationResult for Failed or a recipient list for Succeeded, frees the request
 * and then calls the handler. Each callback gets an empty reply stream. Remove-reference messages
 * lower the count through the connection, just as in the other stub types.
 */
using Ixvera.Proglibs.Dus;
using Ixvera.Proglibs.Ipc2;

namespace Ixvera.IFace.Aai
{
    /// <summary>
    /// This class represents the server side stub instance of a GetEmailAddressesReplyHandler.
    /// </summary>
    internal class GetEmailAddressesReplyHandlerStub : IStub
    {
        private readonly byte mModuleId;

        /// The connection that we send on
        private readonly ConnectionHandler mConnection;

        private readonly IInterfaceBrokers mBrokers;
        private int mReferenceCount = 1; /// Start at 1 because of constructor

        internal GetEmailAddressesReplyHandlerStub(object key, int id, ConnectionHandler ch, IInterfaceBrokers brokers,
            IGetEmailAddressesReplyHandler instance)
        {
            mModuleId = ch.GetModuleId("aai");
            Key = key;
            Id = id;
            mConnection = ch;
            mBrokers = brokers;
            Instance = instance;
        }

        internal IGetEmailAddressesReplyHandler Instance { get; }

        public int Id { get; }
        public object Key { get; }

        public bool LogCall(int methodId)
        {
            return true;
        }

        public ByteStream Receive(ByteStream data, ConnectionHandler ch)
        {
            ByteStream result = null;
            //First read the module id - that is always there
            ByteMarshaller.Decode(data.Reader, ch);

            var method = IntMarshaller.Decode(data.Reader, ch);
            switch ((FunctionID) method)
            {
                // The amount is the remote proxy's accumulated count, so one message may release
                // several references.
                case FunctionID.GETEMAILADDRESSESREPLYHANDLER__REMOVE_REF:
                    int amount = IntMarshaller.Decode(data.Reader, ch);
                    DecreaseReferenceCountLocked(amount);
                    result = ch.Allocate(0);
                    ch.Free(data);
                    break;
                case FunctionID.GETEMAILADDRESSESREPLYHANDLER_FAILED:
                {
                    // The trailing underscore is needed because the method already has a local
                    // named result in an enclosing scope, and C# rejects a nested local with the
                    // same name.
                    var result_ = DomainOperationResultMarshaller.Decode(data.Reader, ch);
                    ch.Free(data);
                    Instance.Failed(result_);

                    int size = 0;
                    result = ch.Allocate(size);
                    break;
                }
                case FunctionID.GETEMAILADDRESSESREPLYHANDLER_SUCCEEDED:
                {
                    var emailAddresses = EmailRecipientListMarshaller.Decode(data.Reader, ch, mBrokers);
                    // Freed before Succeeded runs, so the handler's work does not keep the request
                    // stream allocated.
                    ch.Free(data);
                    Instance.Succeeded(emailAddresses);

                    int size = 0;
                    result = ch.Allocate(size);
                    break;
                }
                default:
                    // An unknown function id leaves result as null when the method returns.
                    Dus.Fatal("Unsupported method: " + method);
                    break;
            }

            return result;
        }

        public void IncreaseReferenceCount()
        {
            mReferenceCount++;
        }

        public int DecreaseReferenceCount(int amount)
        {
            mReferenceCount -= amount;
            // A count that falls below 0 trips the assertion; returning 0 tells the caller that no
            // references remain.
            Dus.Assert(mReferenceCount >= 0, "Negative reference count");
            return mReferenceCount;
        }

        /// Call DecreaseReferenceCount while locking ths stubs connectionmap object
        private void DecreaseReferenceCountLocked(int amount)
        {
            mConnection.DecreaseStubReferenceCount(this, amount, typeof(IGetEmailAddressesReplyHandler));
        }
    }
}
