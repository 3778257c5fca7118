/*
 * Forwards IPasswordHandler calls over a ConnectionHandler to a remote stub and returns the
 * decoded replies. Each call writes the same 9-byte header (stub id, module byte, function id),
 * then the arguments in parameter order, which is the order the stub reads them. The proxy keeps a
 * reference count that starts at 1 and is raised by IncreaseReferenceCount. ReleaseReferences,
 * called directly or by the finalizer, sends that total in one REMOVE_REF message and then drops
 * the proxy from the connection.
 */
using System;
using Ixvera.Proglibs.Dus;
using Ixvera.Proglibs.Ipc2;


namespace Ixvera.IFace.Aai
{
    internal class PasswordHandlerProxy: IPasswordHandler, IProxy 
    {

        /// <summary>
        /// Set by ReleaseReferences before it sends anything, so the finalizer skips a proxy
        /// already released and REMOVE_REF goes out once.
        /// </summary>
        bool mDisposed = false;

        ConnectionHandler mConnectionHandler;        readonly IInterfaceBrokers mBrokers;

        public int StubId { get; }

        /// <summary>
        /// Starts at 1 for the reference this proxy was created with. ReleaseReferences sends the
        /// whole count at once. For example, two IncreaseReferenceCount calls make it 3, and one
        /// REMOVE_REF then takes 3 off the stub.
        /// </summary>
        private int mReferenceCount = 1;

        /// <summary>
        /// Looked up once in the constructor and written into every message header.
        /// </summary>
        private byte mModuleId;

        internal PasswordHandlerProxy(int stubId, ConnectionHandler connectionHandler, IInterfaceBrokers brokers)
        {
            StubId = stubId;
            mConnectionHandler = connectionHandler;
            mBrokers = brokers;

            mModuleId = mConnectionHandler.GetModuleId("aai");
        }

        /// <summary>
        /// Releases the remote reference for a proxy that was never released explicitly. Any
        /// exception is caught because an exception escaping a finalizer would end the process.
        /// </summary>
        ~PasswordHandlerProxy()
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
        /// When disconnected, no message is sent, but the proxy is still removed from the
        /// connection's table, so a later id lookup builds a fresh proxy.
        /// </summary>
        public void ReleaseReferences()
        {
            mDisposed = true;

            if (mConnectionHandler.IsConnected)
            {
              // 13 bytes are the 9-byte header plus one int for the reference count.
              ByteStream toSend = mConnectionHandler.Allocate(13);
              IntMarshaller.Encode(toSend.Writer, StubId, mConnectionHandler);
              ByteMarshaller.Encode(toSend.Writer, mModuleId, mConnectionHandler);
              IntMarshaller.Encode(toSend.Writer, (int) FunctionID.PASSWORDHANDLER__REMOVE_REF, mConnectionHandler);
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

        // C# method: 'Encrypt'

        public string Encrypt(string plainTextPassword, EncryptionType encryptionType)
        {

            // The buffer is sized before encoding: 9 header bytes plus the marshalled size of each
            // argument.
            int messageSize = 0; // aai::PasswordHandler::Encrypt
            messageSize += 9; // StubID, ModuleId and funcId
            messageSize += StringMarshaller.SizeOf(plainTextPassword);
            messageSize += EncryptionTypeMarshaller.SizeOf(encryptionType);
            
            ByteStream toSend = mConnectionHandler.Allocate(messageSize);
            IntMarshaller.Encode(toSend.Writer, StubId, mConnectionHandler);
            ByteMarshaller.Encode(toSend.Writer, mModuleId, mConnectionHandler);
            IntMarshaller.Encode(toSend.Writer, (int) FunctionID.PASSWORDHANDLER_ENCRYPT, mConnectionHandler);
            StringMarshaller.Encode(toSend.Writer, plainTextPassword, mConnectionHandler);
            EncryptionTypeMarshaller.Encode(toSend.Writer, encryptionType, mConnectionHandler);

            // Argument order here must match the decode order in the stub's
            // PASSWORDHANDLER_ENCRYPT case.
            ByteStream returnedData = mConnectionHandler.Send(toSend, false);

            // A null reply means the connection dropped, and this method has a value to return.
            Dus.Assert(returnedData != null, "The connection was lost unexpectedly during method call but 'PasswordHandler.Encrypt' has a return value or out params!");

            string retVal = StringMarshaller.Decode(returnedData.Reader, mConnectionHandler);
            mConnectionHandler.Free(returnedData);

            // Keeps this proxy reachable until the reply is read, so the finalizer cannot send
            // REMOVE_REF for the stub while the call is still in flight.
            GC.KeepAlive(this);

            return retVal;
        } // method Encrypt


        // C# method: 'Decrypt'

        public string Decrypt(string twoWayEncryptedPassword)
        {

            // Header plus one string argument.
            int messageSize = 0; // aai::PasswordHandler::Decrypt
            messageSize += 9; // StubID, ModuleId and funcId
            messageSize += StringMarshaller.SizeOf(twoWayEncryptedPassword);
            
            ByteStream toSend = mConnectionHandler.Allocate(messageSize);
            IntMarshaller.Encode(toSend.Writer, StubId, mConnectionHandler);
            ByteMarshaller.Encode(toSend.Writer, mModuleId, mConnectionHandler);
            IntMarshaller.Encode(toSend.Writer, (int) FunctionID.PASSWORDHANDLER_DECRYPT, mConnectionHandler);
            StringMarshaller.Encode(toSend.Writer, twoWayEncryptedPassword, mConnectionHandler);

            ByteStream returnedData = mConnectionHandler.Send(toSend, false);

            Dus.Assert(returnedData != null, "The connection was lost unexpectedly during method call but 'PasswordHandler.Decrypt' has a return value or out params!");

            string retVal = StringMarshaller.Decode(returnedData.Reader, mConnectionHandler);
            mConnectionHandler.Free(returnedData);

            GC.KeepAlive(this);

            return retVal;
        } // method Decrypt


        // C# method: 'ValidatePassword'

        public bool ValidatePassword(string plainTextPassword, string encryptedPassword)
        {

            // Two strings follow the header, plain text first, matching the order the stub decodes
            // them.
            int messageSize = 0; // aai::PasswordHandler::ValidatePassword
            messageSize += 9; // StubID, ModuleId and funcId
            messageSize += StringMarshaller.SizeOf(plainTextPassword);
            messageSize += StringMarshaller.SizeOf(encryptedPassword);
            
            ByteStream toSend = mConnectionHandler.Allocate(messageSize);
            IntMarshaller.Encode(toSend.Writer, StubId, mConnectionHandler);
            ByteMarshaller.Encode(toSend.Writer, mModuleId, mConnectionHandler);
            IntMarshaller.Encode(toSend.Writer, (int) FunctionID.PASSWORDHANDLER_VALIDATE_PASSWORD, mConnectionHandler);
            StringMarshaller.Encode(toSend.Writer, plainTextPassword, mConnectionHandler);
            StringMarshaller.Encode(toSend.Writer, encryptedPassword, mConnectionHandler);

            ByteStream returnedData = mConnectionHandler.Send(toSend, false);

            Dus.Assert(returnedData != null, "The connection was lost unexpectedly during method call but 'PasswordHandler.ValidatePassword' has a return value or out params!");

            // The reply holds only the boolean result.
            bool retVal = BoolMarshaller.Decode(returnedData.Reader, mConnectionHandler);
            mConnectionHandler.Free(returnedData);

            GC.KeepAlive(this);

            return retVal;
        } // method ValidatePassword


        // C# method: 'GetEncryptionType'

        public EncryptionType GetEncryptionType(string encryptedPassword)
        {

            // Same layout as Decrypt but with a different function id, and the reply decodes as an
            // EncryptionType.
            int messageSize = 0; // aai::PasswordHandler::GetEncryptionType
            messageSize += 9; // StubID, ModuleId and funcId
            messageSize += StringMarshaller.SizeOf(encryptedPassword);
            
            ByteStream toSend = mConnectionHandler.Allocate(messageSize);
            IntMarshaller.Encode(toSend.Writer, StubId, mConnectionHandler);
            ByteMarshaller.Encode(toSend.Writer, mModuleId, mConnectionHandler);
            IntMarshaller.Encode(toSend.Writer, (int) FunctionID.PASSWORDHANDLER_GET_ENCRYPTION_TYPE, mConnectionHandler);
            StringMarshaller.Encode(toSend.Writer, encryptedPassword, mConnectionHandler);

            ByteStream returnedData = mConnectionHandler.Send(toSend, false);

            Dus.Assert(returnedData != null, "The connection was lost unexpectedly during method call but 'PasswordHandler.GetEncryptionType' has a return value or out params!");

            EncryptionType retVal = EncryptionTypeMarshaller.Decode(returnedData.Reader, mConnectionHandler);
            mConnectionHandler.Free(returnedData);

            GC.KeepAlive(this);

            return retVal;
        } // method GetEncryptionType



    } // class PasswordHandlerProxy
} // namespace
