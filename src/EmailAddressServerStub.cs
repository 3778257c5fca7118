/*
 * Dispatches calls arriving on a connection to a local IEmailAddressServer implementation held in
 * Instance. Receive reads the module byte and a function id from each request, decodes that
 * method's arguments in the order the proxy wrote them, frees the request stream and then calls
 * the matching method. The reply it returns is a newly allocated stream, empty except for the
 * import and export methods, which carry an encoded Result. A remove-reference message does not
 * reach Instance; it lowers this stub's reference count through the connection, and that count
 * starts at 1 for the reference held at construction.
 */
using Ixvera.Proglibs.Dus;
using Ixvera.Proglibs.Ipc2;

namespace Ixvera.IFace.Aai
{
    /// <summary>
    /// This class represents the server side stub instance of a EmailAddressServer.
    /// </summary>
    internal class EmailAddressServerStub : IStub
    {
        private readonly byte mModuleId;

        /// The connection that we send on
        private readonly ConnectionHandler mConnection;

        private readonly IInterfaceBrokers mBrokers;
        private int mReferenceCount = 1; /// Start at 1 because of constructor

        internal EmailAddressServerStub(object key, int id, ConnectionHandler ch, IInterfaceBrokers brokers,
            IEmailAddressServer instance)
        {
            mModuleId = ch.GetModuleId("aai");
            Key = key;
            Id = id;
            mConnection = ch;
            mBrokers = brokers;
            Instance = instance;
        }

        internal IEmailAddressServer Instance { get; }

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

            // The function id follows the module byte, and each case below must read its arguments
            // in exactly the order the proxy side wrote them.
            var method = IntMarshaller.Decode(data.Reader, ch);
            switch ((FunctionID) method)
            {
                case FunctionID.EMAILADDRESSSERVER__REMOVE_REF:
                    // The amount is the sending proxy's own reference count, so one message can
                    // drop several references at once: a proxy whose count reached 3 sends 3.
                    int amount = IntMarshaller.Decode(data.Reader, ch);
                    DecreaseReferenceCountLocked(amount);
                    // The remove-reference reply is an empty stream, and the request is freed only
                    // after the amount has been read from it.
                    result = ch.Allocate(0);
                    ch.Free(data);
                    break;
                case FunctionID.EMAILADDRESSSERVER_ADD_EMAIL_ADDRESSES:
                {
                    var addresses = EmailRecipientListMarshaller.Decode(data.Reader, ch, mBrokers);
                    // The request stream is freed as soon as all arguments are decoded, before the
                    // server method runs.
                    ch.Free(data);
                    Instance.AddEmailAddresses(addresses);

                    // Methods without a return value answer with a zero-length reply stream.
                    int size = 0;
                    result = ch.Allocate(size);
                    break;
                }
                case FunctionID.EMAILADDRESSSERVER_DELETE_EMAIL_ADDRESSES:
                {
                    var addresses = EmailRecipientListMarshaller.Decode(data.Reader, ch, mBrokers);
                    ch.Free(data);
                    Instance.DeleteEmailAddresses(addresses);

                    int size = 0;
                    result = ch.Allocate(size);
                    break;
                }
                case FunctionID.EMAILADDRESSSERVER_IMPORT_EMAIL_ADDRESSES:
                {
                    var filepath = StringMarshaller.Decode(data.Reader, ch);
                    ch.Free(data);
                    Result returnvalue = Instance.ImportEmailAddresses(filepath);

                    int size = 0;
                    // The reply is sized from the Result before allocation so the encoded result
                    // fits the stream exactly.
                    size += ResultMarshaller.SizeOf(returnvalue);
                    result = ch.Allocate(size);

                    ResultMarshaller.Encode(result.Writer, returnvalue, ch);
                    break;
                }
                case FunctionID.EMAILADDRESSSERVER_EXPORT_EMAIL_ADDRESSES:
                {
                    var filepath = StringMarshaller.Decode(data.Reader, ch);
                    ch.Free(data);
                    Result returnvalue = Instance.ExportEmailAddresses(filepath);

                    int size = 0;
                    size += ResultMarshaller.SizeOf(returnvalue);
                    result = ch.Allocate(size);

                    ResultMarshaller.Encode(result.Writer, returnvalue, ch);
                    break;
                }
                case FunctionID.EMAILADDRESSSERVER_GET_EMAIL_ADDRESSES:
                {
                    var filter = StringMarshaller.Decode(data.Reader, ch);
                    var onlyCheckUserId = BoolMarshaller.Decode(data.Reader, ch);
                    // The reply handler arrives as an id and is turned back into an object by its
                    // marshaller, so the addresses reach the caller later through the handler's
                    // Succeeded or Failed rather than in this empty reply.
                    var replyHandler = GetEmailAddressesReplyHandlerMarshaller.Decode(data.Reader, ch, mBrokers);
                    ch.Free(data);
                    Instance.GetEmailAddresses(filter, onlyCheckUserId, replyHandler);

                    int size = 0;
                    result = ch.Allocate(size);
                    break;
                }
                default:
                    // For an unknown function id, result is still null when the method returns.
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
            // Returns the remaining count, so 3 references minus an amount of 3 yields 0, and any
            // result below 0 trips the assertion.
            mReferenceCount -= amount;
            Dus.Assert(mReferenceCount >= 0, "Negative reference count");
            return mReferenceCount;
        }

        /// Call DecreaseReferenceCount while locking ths stubs connectionmap object
        private void DecreaseReferenceCountLocked(int amount)
        {
            // Goes through the connection instead of calling DecreaseReferenceCount directly,
            // passing both this stub and the interface type it serves.
            mConnection.DecreaseStubReferenceCount(this, amount, typeof(IEmailAddressServer));
        }
    }
}
