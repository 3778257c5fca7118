/*
 * Forwards ISettings calls to a remote stub over a ConnectionHandler. Requests and replies carry
 * lists and PossibleValues through marshallers that also take the brokers. Every request starts
 * with the 9-byte header of stub id, module byte and function id, followed by the arguments.
 * Reference counting and release work the same way as in the other proxies: the count starts at 1,
 * each IncreaseReferenceCount adds one, and ReleaseReferences sends the total in one
 * SETTINGS__REMOVE_REF message.
 */
using System;
using System.Collections.Generic;
using Ixvera.Proglibs.Dus;
using Ixvera.Proglibs.Ipc2;


namespace Ixvera.IFace.Aai
{
    internal class SettingsProxy: ISettings, IProxy 
    {

        /// <summary>
        /// Checked by the finalizer so a proxy released directly is not released twice.
        /// </summary>
        bool mDisposed = false;

        ConnectionHandler mConnectionHandler;        readonly IInterfaceBrokers mBrokers;

        public int StubId { get; }

        /// <summary>
        /// Total sent in one REMOVE_REF. For example, a proxy increased once sends 2.
        /// </summary>
        private int mReferenceCount = 1;

        private byte mModuleId;

        internal SettingsProxy(int stubId, ConnectionHandler connectionHandler, IInterfaceBrokers brokers)
        {
            StubId = stubId;
            mConnectionHandler = connectionHandler;
            mBrokers = brokers;

            mModuleId = mConnectionHandler.GetModuleId("aai");
        }

        /// <summary>
        /// Exceptions are swallowed because none may escape a finalizer.
        /// </summary>
        ~SettingsProxy()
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
              // No exceptions in destructors! Just swallow it.
            }
        }

        /// <summary>
        /// The proxy is removed from the connection even when no message could be sent.
        /// </summary>
        public void ReleaseReferences()
        {
            mDisposed = true;

            if (mConnectionHandler.IsConnected)
            {
              // The 9-byte header plus an int count.
              ByteStream toSend = mConnectionHandler.Allocate(13);
              IntMarshaller.Encode(toSend.Writer, StubId, mConnectionHandler);
              ByteMarshaller.Encode(toSend.Writer, mModuleId, mConnectionHandler);
              IntMarshaller.Encode(toSend.Writer, (int) FunctionID.SETTINGS__REMOVE_REF, mConnectionHandler);
              IntMarshaller.Encode(toSend.Writer, mReferenceCount, mConnectionHandler);

              var returnedData = mConnectionHandler.Send(toSend, true);
              mConnectionHandler.Free(returnedData);
            }
            mConnectionHandler.RemoveProxy(StubId);
        }

        public void IncreaseReferenceCount()
        {
            lock (this)
            {
              mReferenceCount++;
            }
        }

        // C# method: 'GetSetting'

        public System.Collections.Generic.List<SettingItem> GetSetting(System.Collections.Generic.List<string> keys)
        {

            // The request size includes the marshalled key list, which is computed before the
            // buffer is allocated.
            int messageSize = 0; // aai::Settings::GetSetting
            messageSize += 9; // StubID, ModuleId and funcId
            messageSize += SettingKeysMarshaller.SizeOf(keys);
            
            ByteStream toSend = mConnectionHandler.Allocate(messageSize);
            IntMarshaller.Encode(toSend.Writer, StubId, mConnectionHandler);
            ByteMarshaller.Encode(toSend.Writer, mModuleId, mConnectionHandler);
            IntMarshaller.Encode(toSend.Writer, (int) FunctionID.SETTINGS_GET_SETTING, mConnectionHandler);
            SettingKeysMarshaller.Encode(toSend.Writer, keys, mConnectionHandler, mBrokers);

            // Calls in this proxy pass true as the second Send argument, where the PasswordHandler
            // proxy passes false.
            ByteStream returnedData = mConnectionHandler.Send(toSend, true);

            Dus.Assert(returnedData != null, "The connection was lost unexpectedly during method call but 'Settings.GetSetting' has a return value or out params!");

            // The reply is decoded as a list of SettingItem.
            System.Collections.Generic.List<SettingItem> retVal = SettingItemsMarshaller.Decode(returnedData.Reader, mConnectionHandler, mBrokers);
            mConnectionHandler.Free(returnedData);

            GC.KeepAlive(this);

            return retVal;
        } // method GetSetting


        // C# method: 'SetSetting'

        public void SetSetting(System.Collections.Generic.List<SettingItem> items)
        {

            int messageSize = 0; // aai::Settings::SetSetting
            messageSize += 9; // StubID, ModuleId and funcId
            // Items are sized with the same marshaller the stub uses to decode them.
            messageSize += SettingItemsMarshaller.SizeOf(items);
            
            ByteStream toSend = mConnectionHandler.Allocate(messageSize);
            IntMarshaller.Encode(toSend.Writer, StubId, mConnectionHandler);
            ByteMarshaller.Encode(toSend.Writer, mModuleId, mConnectionHandler);
            IntMarshaller.Encode(toSend.Writer, (int) FunctionID.SETTINGS_SET_SETTING, mConnectionHandler);
            SettingItemsMarshaller.Encode(toSend.Writer, items, mConnectionHandler, mBrokers);

            // There is no return value, so a null reply is not asserted. It is handed straight to
            // Free.
            ByteStream returnedData = mConnectionHandler.Send(toSend, true);
            mConnectionHandler.Free(returnedData);

            // Holds the proxy alive until Send has returned, so no finalizer REMOVE_REF can
            // overtake the call.
            GC.KeepAlive(this);

        } // method SetSetting


        // C# method: 'GetPossibleValues'

        public PossibleValues GetPossibleValues(string key)
        {

            int messageSize = 0; // aai::Settings::GetPossibleValues
            messageSize += 9; // StubID, ModuleId and funcId
            // Only one key string follows the header.
            messageSize += StringMarshaller.SizeOf(key);
            
            ByteStream toSend = mConnectionHandler.Allocate(messageSize);
            IntMarshaller.Encode(toSend.Writer, StubId, mConnectionHandler);
            ByteMarshaller.Encode(toSend.Writer, mModuleId, mConnectionHandler);
            IntMarshaller.Encode(toSend.Writer, (int) FunctionID.SETTINGS_GET_POSSIBLE_VALUES, mConnectionHandler);
            StringMarshaller.Encode(toSend.Writer, key, mConnectionHandler);

            ByteStream returnedData = mConnectionHandler.Send(toSend, true);

            Dus.Assert(returnedData != null, "The connection was lost unexpectedly during method call but 'Settings.GetPossibleValues' has a return value or out params!");

            PossibleValues retVal = PossibleValuesMarshaller.Decode(returnedData.Reader, mConnectionHandler, mBrokers);
            mConnectionHandler.Free(returnedData);

            GC.KeepAlive(this);

            return retVal;
        } // method GetPossibleValues



    } // class SettingsProxy
} // namespace
