/*
 * Receives PasswordHandler calls on the serving side and runs them on the wrapped instance.
 * Receive reads the module byte and function id, decodes the arguments in the order the proxy
 * wrote them, and frees the request before calling Instance. It then sizes and encodes the result
 * into a new buffer. REMOVE_REF messages lower the reference count through the connection, and
 * LogCall marks every PasswordHandler operation as not to be logged.
 */
using System.Linq;
using Ixvera.Proglibs.Dus;
using Ixvera.Proglibs.Ipc2;


namespace Ixvera.IFace.Aai
{
    internal class PasswordHandlerStub: IStub
    {
        readonly byte mModuleId;
        private readonly ConnectionHandler mConnection;
        private readonly IInterfaceBrokers mBrokers;

        internal IPasswordHandler Instance { get; }

        public int Id { get; }
        public object Key { get; }

        /// <summary>
        /// Starts at 1 for the reference the stub was created with. It is changed only through
        /// IncreaseReferenceCount and DecreaseReferenceCount, and neither method locks.
        /// </summary>
        private int mReferenceCount = 1;

        internal PasswordHandlerStub(object key, int id, ConnectionHandler ch, IInterfaceBrokers brokers, IPasswordHandler instance)
        {
            mModuleId = ch.GetModuleId("aai");
            Key = key;
            Id = id;
            mConnection = ch;
            mBrokers = brokers;
            Instance = instance;
        }

        /// <summary>
        /// Returns false for all four PasswordHandler operations. Any other id, including
        /// REMOVE_REF, gets true.
        /// </summary>
        public bool LogCall(int methodId)
        {
            bool shouldLog = true;

            switch ((FunctionID)methodId)
            {
              case FunctionID.PASSWORDHANDLER_ENCRYPT:
                shouldLog = false;
                break;
              case FunctionID.PASSWORDHANDLER_DECRYPT:
                shouldLog = false;
                break;
              case FunctionID.PASSWORDHANDLER_VALIDATE_PASSWORD:
                shouldLog = false;
                break;
              case FunctionID.PASSWORDHANDLER_GET_ENCRYPTION_TYPE:
                shouldLog = false;
                break;
                default:
                    shouldLog = true;
                    break;
            }

            return shouldLog;
        }

        #region IStub Members

        public ByteStream Receive(ByteStream data, ConnectionHandler ch)
        {
            ByteStream retVal = null;

            // The module byte is read only to move past it. It is not checked.
            ByteMarshaller.Decode(data.Reader, ch);
            int funcId = IntMarshaller.Decode(data.Reader, ch);

            switch ((FunctionID)funcId)
            {
                // Body: an int amount, the proxy's whole reference count. The reply is an empty
                // buffer.
                case FunctionID.PASSWORDHANDLER__REMOVE_REF:
                {
                  int amount = IntMarshaller.Decode(data.Reader, ch);
                  // Routed through the connection rather than DecreaseReferenceCount, so the
                  // connection handles the decrement and anything it does when the count runs out.
                  DecreaseReferenceCountLocked(amount);
                  retVal = ch.Allocate(0);
                  ch.Free(data);
                }
                break;

                case FunctionID.PASSWORDHANDLER_ENCRYPT:
                {
                    string plainTextPassword = StringMarshaller.Decode(data.Reader, ch);
                    EncryptionType encryptionType = EncryptionTypeMarshaller.Decode(data.Reader, ch);
                    // The request is freed once all arguments are decoded and before the instance
                    // runs, so it is not held during the call.
                    ch.Free(data);
                    string returnValue = Instance.Encrypt(plainTextPassword, encryptionType);
                    int messageSize = 0;
                    // The reply is sized from the returned string before allocation, the same way
                    // the proxy sizes its request.
                    messageSize += StringMarshaller.SizeOf(returnValue);
                    retVal = ch.Allocate(messageSize);
                    StringMarshaller.Encode(retVal.Writer, returnValue, ch);
                }
                break;

                case FunctionID.PASSWORDHANDLER_DECRYPT:
                {
                    string twoWayEncryptedPassword = StringMarshaller.Decode(data.Reader, ch);
                    ch.Free(data);
                    string returnValue = Instance.Decrypt(twoWayEncryptedPassword);
                    int messageSize = 0;
                    messageSize += StringMarshaller.SizeOf(returnValue);
                    retVal = ch.Allocate(messageSize);
                    StringMarshaller.Encode(retVal.Writer, returnValue, ch);
                }
                break;

                case FunctionID.PASSWORDHANDLER_VALIDATE_PASSWORD:
                {
                    string plainTextPassword = StringMarshaller.Decode(data.Reader, ch);
                    string encryptedPassword = StringMarshaller.Decode(data.Reader, ch);
                    ch.Free(data);
                    bool returnValue = Instance.ValidatePassword(plainTextPassword, encryptedPassword);
                    int messageSize = 0;
                    messageSize += BoolMarshaller.SizeOf(returnValue);
                    retVal = ch.Allocate(messageSize);
                    BoolMarshaller.Encode(retVal.Writer, returnValue, ch);
                }
                break;

                case FunctionID.PASSWORDHANDLER_GET_ENCRYPTION_TYPE:
                {
                    string encryptedPassword = StringMarshaller.Decode(data.Reader, ch);
                    ch.Free(data);
                    EncryptionType returnValue = Instance.GetEncryptionType(encryptedPassword);
                    int messageSize = 0;
                    messageSize += EncryptionTypeMarshaller.SizeOf(returnValue);
                    retVal = ch.Allocate(messageSize);
                    EncryptionTypeMarshaller.Encode(retVal.Writer, returnValue, ch);
                }
                break;
                // An unknown id is fatal, and retVal stays null.
                default:
                    Dus.Fatal("Unsupported method: " + funcId);
                    break;
            }

            return retVal;
        }

        public void IncreaseReferenceCount()
        {
            // Can't use locking here! RefCount is already taken by the caller, and ref counting is done a bit 
            // differently from the C++ side at the moment.
            mReferenceCount++;
        }

        /// <summary>
        /// Returns the count left after subtracting. For example, a count of 3 minus an amount of 3
        /// leaves 0, and a count of 1 minus 3 leaves -2, which trips the assert.
        /// </summary>
        public int DecreaseReferenceCount(int amount)
        {
            mReferenceCount -= amount;

            // Can't use locking here either, this is just a debug check
            Dus.Assert(mReferenceCount >= 0, "Negative reference count");

            // Can't delete here, this is just debug info
            return mReferenceCount;
        }

        /// <summary>
        /// Passes the interface type along with this stub so the connection can tell which kind of
        /// stub it is decrementing.
        /// </summary>
        private void DecreaseReferenceCountLocked(int amount)
        {
          mConnection.DecreaseStubReferenceCount(this, amount, typeof(IPasswordHandler));
        }

        #endregion

         } // class PasswordHandlerStub
} // namespace
