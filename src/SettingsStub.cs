/*
 * Runs incoming Settings calls against the wrapped ISettings instance. Receive skips the module
 * byte, switches on the function id, and decodes arguments in the proxy's write order. It frees
 * the request before the call and returns a newly allocated reply buffer. SETTINGS__REMOVE_REF
 * lowers the reference count through the connection, and LogCall returns true for every id.
 */
using System.Collections.Generic;
using System.Linq;
using Ixvera.Proglibs.Dus;
using Ixvera.Proglibs.Ipc2;


namespace Ixvera.IFace.Aai
{
    internal class SettingsStub: IStub
    {
        readonly byte mModuleId;
        private readonly ConnectionHandler mConnection;
        private readonly IInterfaceBrokers mBrokers;

        internal ISettings Instance { get; }

        public int Id { get; }
        public object Key { get; }

        /// <summary>
        /// Starts at 1 for the creating reference and is changed without locking.
        /// </summary>
        private int mReferenceCount = 1;

        internal SettingsStub(object key, int id, ConnectionHandler ch, IInterfaceBrokers brokers, ISettings instance)
        {
            mModuleId = ch.GetModuleId("aai");
            Key = key;
            Id = id;
            mConnection = ch;
            mBrokers = brokers;
            Instance = instance;
        }

        /// <summary>
        /// The switch has only a default branch, so every id gives true.
        /// </summary>
        public bool LogCall(int methodId)
        {
            bool shouldLog = true;

            switch ((FunctionID)methodId)
            {
              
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

            // Read only to advance past the module byte.
            ByteMarshaller.Decode(data.Reader, ch);
            int funcId = IntMarshaller.Decode(data.Reader, ch);

            switch ((FunctionID)funcId)
            {
                // Body: the int amount sent by the proxy. The reply is an empty buffer.
                case FunctionID.SETTINGS__REMOVE_REF:
                {
                  int amount = IntMarshaller.Decode(data.Reader, ch);
                  DecreaseReferenceCountLocked(amount);
                  retVal = ch.Allocate(0);
                  ch.Free(data);
                }
                break;

                case FunctionID.SETTINGS_GET_SETTING:
                {
                    // The key list is decoded with the same marshaller the proxy used to encode
                    // it.
                    System.Collections.Generic.List<string> keys = SettingKeysMarshaller.Decode(data.Reader, ch, mBrokers);
                    ch.Free(data);
                    System.Collections.Generic.List<SettingItem> returnValue = Instance.GetSetting(keys);
                    int messageSize = 0;
                    messageSize += SettingItemsMarshaller.SizeOf(returnValue);
                    retVal = ch.Allocate(messageSize);
                    SettingItemsMarshaller.Encode(retVal.Writer, returnValue, ch, mBrokers);
                }
                break;

                case FunctionID.SETTINGS_SET_SETTING:
                {
                    System.Collections.Generic.List<SettingItem> items = SettingItemsMarshaller.Decode(data.Reader, ch, mBrokers);
                    ch.Free(data);
                    Instance.SetSetting(items);
                    
                    // SetSetting has no result, so the reply is an empty buffer.
                    int messageSize = 0;
                    retVal = ch.Allocate(messageSize);
                    
                }
                break;

                case FunctionID.SETTINGS_GET_POSSIBLE_VALUES:
                {
                    string key = StringMarshaller.Decode(data.Reader, ch);
                    ch.Free(data);
                    PossibleValues returnValue = Instance.GetPossibleValues(key);
                    int messageSize = 0;
                    messageSize += PossibleValuesMarshaller.SizeOf(returnValue);
                    retVal = ch.Allocate(messageSize);
                    PossibleValuesMarshaller.Encode(retVal.Writer, returnValue, ch, mBrokers);
                }
                break;
                // An unknown id is fatal, and retVal remains null.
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
        /// Returns what remains after subtracting. For example, 2 minus 2 leaves 0.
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
        /// The connection handles the decrement, given this stub and its interface type.
        /// </summary>
        private void DecreaseReferenceCountLocked(int amount)
        {
          mConnection.DecreaseStubReferenceCount(this, amount, typeof(ISettings));
        }

        #endregion

         } // class SettingsStub
} // namespace
