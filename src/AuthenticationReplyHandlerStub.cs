/*
 * Dispatches incoming calls to one IAuthenticationReplyHandler instance on the receiving side of a
 * connection. Receive first reads a single byte and then a method id from the request. For
 * Succeeded and Failed it decodes the arguments, frees the request, calls Instance and returns an
 * empty reply buffer. A reference count that starts at 1 tracks how many remote holders remain,
 * and a remove-ref request hands this stub and the interface type to the connection.
 */
using Ixvera.Proglibs.Dus;

using Ixvera.Proglibs.Ipc2;

using System.Collections.Generic;

using Ixvera.IFace.Userlogin;

namespace Ixvera.IFace.Aai
{
    //This file was generated during the last IFcodegen code generation execution
    //WARNING: Any changes made to this file may be overwritten on next execution of IFCodegen
    
    internal class AuthenticationReplyHandlerStub : IStub
    {
        // Before serialising it is necessary to mangle the types for the module in which
        // the interface is implemented. In generated code this is done by binding the
        // function. In future module specific arguments will be handled in an optimised
        // way.
        private readonly byte mModuleId;
        private readonly ConnectionHandler mConnection;
        /// <summary>
        /// key and id are stored exactly as given. brokers is kept so Receive can decode
        /// Succeeded's arguments.
        /// </summary>
        internal AuthenticationReplyHandlerStub(object key,
                              int id, 
                              ConnectionHandler ch,
                              IInterfaceBrokers brokers,
                              IAuthenticationReplyHandler instance)
        {
            mModuleId = ch.GetModuleId("aai");
            Key = key;
            Id = id;
            mConnection = ch;
            mBrokers = brokers;
            Instance = instance;
        }

        internal IAuthenticationReplyHandler Instance
        {
            get;
        }
        
        public int Id
        {
            get;
        }

        public object Key
        {
            get;
        }

        /// <summary>
        /// Returns true for every method id, including ids that Receive does not handle.
        /// </summary>
        public bool LogCall(int methodId)
        {
            return true;
        }

        public ByteStream Receive(ByteStream data,
                                  ConnectionHandler ch)
        {
            ByteStream toSend = null;
            
            // Consumes one byte ahead of the method id and ignores its value. The read must stay,
            // or the method id would be taken from the wrong position.
            ByteMarshaller.Decode(data.Reader, ch);
            
            int methodAsInt = IntMarshaller.Decode(data.Reader, ch);
         
            // The integer is cast without a range check, so any value other than the three handled
            // ids falls through to the default branch.
            FunctionID methodId = (FunctionID)methodAsInt;

            switch (methodId)
            {
                case FunctionID.AUTHENTICATIONREPLYHANDLER__REMOVE_REF:
                    {
                        // The whole amount is applied in one step, so a sender holding several
                        // references can give them all up with a single message.
                        int amount = IntMarshaller.Decode(data.Reader, ch);
                        DecreaseReferenceCountLocked(amount);
                        
                        toSend = ch.Allocate(0);
                        // Here the request is freed after the decrement, which is safe because the
                        // amount has already been read out of it.
                        ch.Free(data);
                    }
                    break;

                case FunctionID.AUTHENTICATIONREPLYHANDLER_SUCCEEDED:
                {
                    
                    // Arguments are read in wire order, the user before the message list. Swapping
                    // the two reads would misinterpret the stream.
                    LoggedInUser loggedInUser = LoggedInUserMarshaller.Decode(data.Reader, ch, mBrokers);
                    
                    List<UserMessage> messages = UserMessageListMarshaller.Decode(data.Reader, ch, mBrokers);
                    
                    
                    // The request is freed before Instance runs, so nothing may read from data
                    // after this line.
                    ch.Free(data);
                
                    Instance.Succeeded(loggedInUser, messages);
                
                    // The reply has no payload and only acknowledges the call, so its size is
                    // zero.
                    int toSendSize = 0;
                
                    toSend = ch.Allocate(toSendSize);
                }
                break;
            case FunctionID.AUTHENTICATIONREPLYHANDLER_FAILED:
                {
                    
                    AuthenticationFailureReason failureReason = AuthenticationFailureReasonMarshaller.Decode(data.Reader, ch);
                    
                    
                    ch.Free(data);
                
                    Instance.Failed(failureReason);
                
                    int toSendSize = 0;
                
                    toSend = ch.Allocate(toSendSize);
                }
                break;
                default:
                    // If Fatal returns instead of stopping, toSend is still null and Receive
                    // returns null.
                    Dus.Fatal("Unsupported method: " + methodAsInt.ToString(), "DUS", "C:\\agent01\\_work\\5\\b\\Release_x64\\interfaces\\InterMediates\\aai.ifcodegen\\generated\\cs2\\aai\\csharp2\\src\\AuthenticationReplyHandlerStub.cs", 102, "Receive");
                    break;
            }

            return toSend;
        }

        private readonly IInterfaceBrokers mBrokers;

        /// <summary>
        /// Starts at 1, so a single decrease of 1 brings it to 0.
        /// </summary>
        int mReferenceCount = 1;

        public void IncreaseReferenceCount()
        {
            ++mReferenceCount;
        }
        
        /// <summary>
        /// Subtracts amount and returns the new count. For example, a count of 3 minus 2 returns 1,
        /// while a count of 1 minus 2 gives -1 and trips the assertion.
        /// </summary>
        public int DecreaseReferenceCount(int amount)
        {
            mReferenceCount = mReferenceCount - amount;
            
            Dus.Assert(mReferenceCount >= 0, 
                       "Negative reference count", 
                       "DUS", "C:\\agent01\\_work\\5\\b\\Release_x64\\interfaces\\InterMediates\\aai.ifcodegen\\generated\\cs2\\aai\\csharp2\\src\\AuthenticationReplyHandlerStub.cs", 120, "DecreaseReferenceCount");
            
            return mReferenceCount;
        }
        
        /// <summary>
        /// Does not change mReferenceCount itself; it passes this stub, the amount and the
        /// interface type on to the connection.
        /// </summary>
        private void DecreaseReferenceCountLocked(int amount)
        {
            mConnection.DecreaseStubReferenceCount(this, 
                                                   amount, 
                                                   typeof(IAuthenticationReplyHandler));
        }
    }
}
