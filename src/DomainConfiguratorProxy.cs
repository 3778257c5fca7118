/*
 * Forwards IDomainConfigurator calls over a connection to the remote stub identified by StubId.
 * Each call sizes a buffer, then writes a header of stub id, module byte and method id, followed
 * by the arguments in parameter order. It then sends the buffer and frees the reply unread, so
 * results reach the caller only through the handler or observer argument. A reference count,
 * raised under a lock, is sent in one remove-ref message when ReleaseReferences runs, either
 * explicitly or from the finalizer. After that the proxy is removed from the connection handler.
 */
using Ixvera.Proglibs.Dus;

using Ixvera.Proglibs.Ipc2;

using System;
using System.Collections.Generic;

using Ixvera.IFace.Userlogin;

namespace Ixvera.IFace.Aai
{
    //This file was generated during the last IFcodegen code generation execution
    //WARNING: Any changes made to this file may be overwritten on next execution of IFCodegen
    
    internal class DomainConfiguratorProxy : IDomainConfigurator, IProxy
    {
        /// <summary>
        /// Set at the start of ReleaseReferences, so the finalizer does not release a second time
        /// after an explicit call.
        /// </summary>
        private bool mDisposed = false;
        private ConnectionHandler mConnectionHandler = null;
        /// <summary>
        /// Passed to the marshallers of interface, Domain and list arguments, alongside the
        /// connection handler.
        /// </summary>
        private readonly IInterfaceBrokers mBrokers = null;
        /// <summary>
        /// Identifies the remote stub and is the first value written in every request this proxy
        /// sends.
        /// </summary>
        public int StubId
        {
            get;
        }
    
    
        /// <summary>
        /// Starts at 1, and each IncreaseReferenceCount adds one. The full total is sent as the
        /// amount in the release message; for example, two increases send 3.
        /// </summary>
        int mReferenceCount = 1;
    
        internal DomainConfiguratorProxy(  int stubId
                                         , ConnectionHandler connectionHandler
                                         , IInterfaceBrokers brokers)
        {
            StubId = stubId;

            // Cache the connection handler as if the connection dies we still need to remove the proxy
            // from the list - if its held through the broker or a strong ref then it is prevented
            // from gcing which is bad
            mConnectionHandler = connectionHandler;
            
            mBrokers = brokers;

            // Before serialising it is necessary to mangle the types for the module in which
            // the interface is implemented. In generated code this is done by binding the
            // function. In future module specific arguments will be handled in an optimised
            // way.
            mModuleId = mConnectionHandler.GetModuleId("aai" );
        }
        
        /// <summary>
        /// Releases only if ReleaseReferences has not run yet. All exceptions are swallowed because
        /// an exception escaping a finalizer ends the process.
        /// </summary>
        ~DomainConfiguratorProxy()
        {
            try
            {
                if (!mDisposed)
                {
                    ReleaseReferences();
                }
            }
            catch(Exception )
            {}
        }

        public void ReleaseReferences()
        {
            mDisposed = true;
            
            // With the connection down no message is sent, but the proxy is still removed below so
            // the handler keeps no entry for it.
            if(mConnectionHandler.IsConnected)
            {
                // 13 bytes: a 9-byte header made of a 4-byte stub id, a 1-byte module id and a
                // 4-byte method id, plus a 4-byte count.
                int parameterSize = 13;
                
                ByteStream data = mConnectionHandler.Allocate(parameterSize);
                
                IntMarshaller.Encode(data.Writer, StubId, mConnectionHandler);
                ByteMarshaller.Encode(data.Writer, mModuleId, mConnectionHandler);
                // This method id is the stub's reference-release call; the server reads the count
                // that follows as the amount to subtract.
                IntMarshaller.Encode(data.Writer, (int)FunctionID.DOMAINCONFIGURATOR__REMOVE_REF, mConnectionHandler); // Method Id
                IntMarshaller.Encode(data.Writer, mReferenceCount, mConnectionHandler);
                
                ByteStream reply = mConnectionHandler.Send(data, true);
                
                // The reply carries nothing used here, so it is freed straight away.
                mConnectionHandler.Free(reply);
            }
                
            // Runs whether or not the message was sent, so calling ReleaseReferences always
            // detaches the proxy from the handler.
            mConnectionHandler.RemoveProxy(StubId);
        }
        
        public void IncreaseReferenceCount()
        {
            // Locks on the proxy itself, so increases made from different threads at the same time
            // are not lost.
            lock (this)
            {
                    ++mReferenceCount;
            }
        }
        
        /// <summary>
        /// Assigned once in the constructor and written between the stub id and the method id in
        /// every request.
        /// </summary>
        private byte mModuleId;
        
        
        public void Subscribe(string clientName, 
                              IDomainNotifications observer)
        {
            {
                // 9 bytes cover the header, and each argument's SizeOf is added on top. Any change
                // to what a method encodes needs a matching change to its size sum.
                int parameterSize = 9;
                parameterSize += Ixvera.Proglibs.Ipc2.StringMarshaller.SizeOf(clientName);
                parameterSize += DomainNotificationsMarshaller.SizeOf(observer);
                ByteStream data = mConnectionHandler.Allocate(parameterSize);
            
                IntMarshaller.Encode(data.Writer, StubId, mConnectionHandler);
                ByteMarshaller.Encode(data.Writer, mModuleId, mConnectionHandler);
                IntMarshaller.Encode(data.Writer, (int)FunctionID.DOMAINCONFIGURATOR_SUBSCRIBE, mConnectionHandler); // Method Id
                // Arguments are written in declared parameter order, and the receiving stub must
                // read them back in that same order.
                Ixvera.Proglibs.Ipc2.StringMarshaller.Encode(data.Writer, clientName, mConnectionHandler);
                // Takes mBrokers, as DomainConfiguratorMarshaller.Encode does, where brokers is
                // used to create a stub when this side is the server.
                DomainNotificationsMarshaller.Encode(data.Writer, observer, mConnectionHandler, mBrokers);
                
                // Subscribe, Unsubscribe, GetDomainControllers, DeleteDomains and
                // GetEmailAddressWithoutLoggedInOperator pass true as Send's second argument.
                // AddDomain, UpdateDomain, TestDomain, AuthenticateUser,
                // GetEmailAddressWithLoggedInOperator and GetDomainGroups pass false.
                ByteStream reply = mConnectionHandler.Send(data, true);
            
                 mConnectionHandler.Free(reply);
            }
            // KeepAlive holds observer and the proxy reachable until here. Without it the proxy
            // could be collected during Send, and its finalizer would release the remote stub
            // while this request is still in flight.
            System.GC.KeepAlive(observer);
            System.GC.KeepAlive(this);
        }
        
        
        public void Unsubscribe(IDomainNotifications observer)
        {
            {
                // Same 9-byte header as Subscribe, followed only by the observer, with no client
                // name.
                int parameterSize = 9;
                parameterSize += DomainNotificationsMarshaller.SizeOf(observer);
                ByteStream data = mConnectionHandler.Allocate(parameterSize);
            
                IntMarshaller.Encode(data.Writer, StubId, mConnectionHandler);
                ByteMarshaller.Encode(data.Writer, mModuleId, mConnectionHandler);
                IntMarshaller.Encode(data.Writer, (int)FunctionID.DOMAINCONFIGURATOR_UNSUBSCRIBE, mConnectionHandler); // Method Id
                // The observer is encoded exactly as in Subscribe, through the same marshaller and
                // brokers.
                DomainNotificationsMarshaller.Encode(data.Writer, observer, mConnectionHandler, mBrokers);
                
                ByteStream reply = mConnectionHandler.Send(data, true);
            
                 mConnectionHandler.Free(reply);
            }
            System.GC.KeepAlive(observer);
            System.GC.KeepAlive(this);
        }
        
        
        public void GetDomainControllers(string fullyQualifiedDomainName, 
                                         IGetDomainControllersReplyHandler replyHandler)
        {
            {
                // Only the domain name and replyHandler are sent. The reply is discarded, so the
                // controllers can reach the caller only through replyHandler.
                int parameterSize = 9;
                parameterSize += Ixvera.Proglibs.Ipc2.StringMarshaller.SizeOf(fullyQualifiedDomainName);
                parameterSize += GetDomainControllersReplyHandlerMarshaller.SizeOf(replyHandler);
                ByteStream data = mConnectionHandler.Allocate(parameterSize);
            
                IntMarshaller.Encode(data.Writer, StubId, mConnectionHandler);
                ByteMarshaller.Encode(data.Writer, mModuleId, mConnectionHandler);
                IntMarshaller.Encode(data.Writer, (int)FunctionID.DOMAINCONFIGURATOR_GET_DOMAIN_CONTROLLERS, mConnectionHandler); // Method Id
                Ixvera.Proglibs.Ipc2.StringMarshaller.Encode(data.Writer, fullyQualifiedDomainName, mConnectionHandler);
                GetDomainControllersReplyHandlerMarshaller.Encode(data.Writer, replyHandler, mConnectionHandler, mBrokers);
                
                ByteStream reply = mConnectionHandler.Send(data, true);
            
                 mConnectionHandler.Free(reply);
            }
            System.GC.KeepAlive(replyHandler);
            System.GC.KeepAlive(this);
        }
        
        
        public void AddDomain(Domain domainToAdd, 
                              IEditDomainReplyHandler replyHandler)
        {
            {
                int parameterSize = 9;
                // The size depends on the Domain value passed in, so the buffer length differs
                // from call to call.
                parameterSize += DomainMarshaller.SizeOf(domainToAdd);
                parameterSize += EditDomainReplyHandlerMarshaller.SizeOf(replyHandler);
                ByteStream data = mConnectionHandler.Allocate(parameterSize);
            
                IntMarshaller.Encode(data.Writer, StubId, mConnectionHandler);
                ByteMarshaller.Encode(data.Writer, mModuleId, mConnectionHandler);
                IntMarshaller.Encode(data.Writer, (int)FunctionID.DOMAINCONFIGURATOR_ADD_DOMAIN, mConnectionHandler); // Method Id
                // Unlike the header fields, the domain is encoded with mBrokers as well as the
                // connection handler.
                DomainMarshaller.Encode(data.Writer, domainToAdd, mConnectionHandler, mBrokers);
                EditDomainReplyHandlerMarshaller.Encode(data.Writer, replyHandler, mConnectionHandler, mBrokers);
                
                ByteStream reply = mConnectionHandler.Send(data, false);
            
                 mConnectionHandler.Free(reply);
            }
            System.GC.KeepAlive(replyHandler);
            System.GC.KeepAlive(this);
        }
        
        
        public void UpdateDomain(int id, Domain domainToUpdate, 
                                 IEditDomainReplyHandler replyHandler)
        {
            {
                int parameterSize = 9;
                // The id adds its own IntMarshaller size, separate from the 9-byte header, even
                // though the header also holds ints.
                parameterSize += Ixvera.Proglibs.Ipc2.IntMarshaller.SizeOf(id);
                parameterSize += DomainMarshaller.SizeOf(domainToUpdate);
                parameterSize += EditDomainReplyHandlerMarshaller.SizeOf(replyHandler);
                ByteStream data = mConnectionHandler.Allocate(parameterSize);
            
                IntMarshaller.Encode(data.Writer, StubId, mConnectionHandler);
                ByteMarshaller.Encode(data.Writer, mModuleId, mConnectionHandler);
                IntMarshaller.Encode(data.Writer, (int)FunctionID.DOMAINCONFIGURATOR_UPDATE_DOMAIN, mConnectionHandler); // Method Id
                // The id is written before the domain, so the receiver reads which domain to
                // change ahead of its new contents.
                Ixvera.Proglibs.Ipc2.IntMarshaller.Encode(data.Writer, id, mConnectionHandler);
                DomainMarshaller.Encode(data.Writer, domainToUpdate, mConnectionHandler, mBrokers);
                EditDomainReplyHandlerMarshaller.Encode(data.Writer, replyHandler, mConnectionHandler, mBrokers);
                
                ByteStream reply = mConnectionHandler.Send(data, false);
            
                 mConnectionHandler.Free(reply);
            }
            System.GC.KeepAlive(replyHandler);
            System.GC.KeepAlive(this);
        }
        
        
        public void DeleteDomains(List<int> ids, 
                                  IReplyHandler replyHandler)
        {
            {
                int parameterSize = 9;
                // The whole list of ids goes out in one message, and its size comes from
                // IntegerListMarshaller rather than a fixed count.
                parameterSize += IntegerListMarshaller.SizeOf(ids);
                parameterSize += ReplyHandlerMarshaller.SizeOf(replyHandler);
                ByteStream data = mConnectionHandler.Allocate(parameterSize);
            
                IntMarshaller.Encode(data.Writer, StubId, mConnectionHandler);
                ByteMarshaller.Encode(data.Writer, mModuleId, mConnectionHandler);
                IntMarshaller.Encode(data.Writer, (int)FunctionID.DOMAINCONFIGURATOR_DELETE_DOMAINS, mConnectionHandler); // Method Id
                IntegerListMarshaller.Encode(data.Writer, ids, mConnectionHandler, mBrokers);
                ReplyHandlerMarshaller.Encode(data.Writer, replyHandler, mConnectionHandler, mBrokers);
                
                ByteStream reply = mConnectionHandler.Send(data, true);
            
                 mConnectionHandler.Free(reply);
            }
            System.GC.KeepAlive(replyHandler);
            System.GC.KeepAlive(this);
        }
        
        
        public void TestDomain(string username, string plainTextPassword, string userId, 
                               Domain domainToTest, 
                               ITestDomainReplyHandler replyHandler)
        {
            {
                // Three strings come before the domain: username, then plainTextPassword, then
                // userId. Their sizes are summed in that same order.
                int parameterSize = 9;
                parameterSize += Ixvera.Proglibs.Ipc2.StringMarshaller.SizeOf(username);
                parameterSize += Ixvera.Proglibs.Ipc2.StringMarshaller.SizeOf(plainTextPassword);
                parameterSize += Ixvera.Proglibs.Ipc2.StringMarshaller.SizeOf(userId);
                parameterSize += DomainMarshaller.SizeOf(domainToTest);
                parameterSize += TestDomainReplyHandlerMarshaller.SizeOf(replyHandler);
                ByteStream data = mConnectionHandler.Allocate(parameterSize);
            
                IntMarshaller.Encode(data.Writer, StubId, mConnectionHandler);
                ByteMarshaller.Encode(data.Writer, mModuleId, mConnectionHandler);
                IntMarshaller.Encode(data.Writer, (int)FunctionID.DOMAINCONFIGURATOR_TEST_DOMAIN, mConnectionHandler); // Method Id
                Ixvera.Proglibs.Ipc2.StringMarshaller.Encode(data.Writer, username, mConnectionHandler);
                // The password is sent as given, as an ordinary string argument.
                Ixvera.Proglibs.Ipc2.StringMarshaller.Encode(data.Writer, plainTextPassword, mConnectionHandler);
                Ixvera.Proglibs.Ipc2.StringMarshaller.Encode(data.Writer, userId, mConnectionHandler);
                DomainMarshaller.Encode(data.Writer, domainToTest, mConnectionHandler, mBrokers);
                TestDomainReplyHandlerMarshaller.Encode(data.Writer, replyHandler, mConnectionHandler, mBrokers);
                
                ByteStream reply = mConnectionHandler.Send(data, false);
            
                 mConnectionHandler.Free(reply);
            }
            System.GC.KeepAlive(replyHandler);
            System.GC.KeepAlive(this);
        }
        
        
        public void AuthenticateUser(string username, string plainTextPassword, string domainName, 
                                     IAuthenticateUserReplyHandler replyHandler)
        {
            {
                int parameterSize = 9;
                parameterSize += Ixvera.Proglibs.Ipc2.StringMarshaller.SizeOf(username);
                parameterSize += Ixvera.Proglibs.Ipc2.StringMarshaller.SizeOf(plainTextPassword);
                // Unlike TestDomain, the domain here is named by a plain string rather than sent
                // as an encoded Domain.
                parameterSize += Ixvera.Proglibs.Ipc2.StringMarshaller.SizeOf(domainName);
                parameterSize += AuthenticateUserReplyHandlerMarshaller.SizeOf(replyHandler);
                ByteStream data = mConnectionHandler.Allocate(parameterSize);
            
                IntMarshaller.Encode(data.Writer, StubId, mConnectionHandler);
                ByteMarshaller.Encode(data.Writer, mModuleId, mConnectionHandler);
                IntMarshaller.Encode(data.Writer, (int)FunctionID.DOMAINCONFIGURATOR_AUTHENTICATE_USER, mConnectionHandler); // Method Id
                Ixvera.Proglibs.Ipc2.StringMarshaller.Encode(data.Writer, username, mConnectionHandler);
                Ixvera.Proglibs.Ipc2.StringMarshaller.Encode(data.Writer, plainTextPassword, mConnectionHandler);
                Ixvera.Proglibs.Ipc2.StringMarshaller.Encode(data.Writer, domainName, mConnectionHandler);
                AuthenticateUserReplyHandlerMarshaller.Encode(data.Writer, replyHandler, mConnectionHandler, mBrokers);
                
                ByteStream reply = mConnectionHandler.Send(data, false);
            
                 mConnectionHandler.Free(reply);
            }
            System.GC.KeepAlive(replyHandler);
            System.GC.KeepAlive(this);
        }
        
        
        public void GetEmailAddressWithoutLoggedInOperator(string filter, 
                                                           IGetEmailAddressesReplyHandler replyHandler)
        {
            {
                int parameterSize = 9;
                // Only the filter is sent, with no credentials, unlike
                // GetEmailAddressWithLoggedInOperator.
                parameterSize += Ixvera.Proglibs.Ipc2.StringMarshaller.SizeOf(filter);
                parameterSize += GetEmailAddressesReplyHandlerMarshaller.SizeOf(replyHandler);
                ByteStream data = mConnectionHandler.Allocate(parameterSize);
            
                IntMarshaller.Encode(data.Writer, StubId, mConnectionHandler);
                ByteMarshaller.Encode(data.Writer, mModuleId, mConnectionHandler);
                IntMarshaller.Encode(data.Writer, (int)FunctionID.DOMAINCONFIGURATOR_GET_EMAIL_ADDRESS_WITHOUT_LOGGED_IN_OPERATOR, mConnectionHandler); // Method Id
                Ixvera.Proglibs.Ipc2.StringMarshaller.Encode(data.Writer, filter, mConnectionHandler);
                GetEmailAddressesReplyHandlerMarshaller.Encode(data.Writer, replyHandler, mConnectionHandler, mBrokers);
                
                ByteStream reply = mConnectionHandler.Send(data, true);
            
                 mConnectionHandler.Free(reply);
            }
            System.GC.KeepAlive(replyHandler);
            System.GC.KeepAlive(this);
        }
        
        
        public void GetEmailAddressWithLoggedInOperator(string authenticationUserPrincipalName, string plainTextPassword, string filter, 
                                                        IGetEmailAddressesReplyHandler replyHandler)
        {
            {
                int parameterSize = 9;
                // Here the principal name and password come first and the filter comes last. Both
                // email methods share GetEmailAddressesReplyHandlerMarshaller for the handler.
                parameterSize += Ixvera.Proglibs.Ipc2.StringMarshaller.SizeOf(authenticationUserPrincipalName);
                parameterSize += Ixvera.Proglibs.Ipc2.StringMarshaller.SizeOf(plainTextPassword);
                parameterSize += Ixvera.Proglibs.Ipc2.StringMarshaller.SizeOf(filter);
                parameterSize += GetEmailAddressesReplyHandlerMarshaller.SizeOf(replyHandler);
                ByteStream data = mConnectionHandler.Allocate(parameterSize);
            
                IntMarshaller.Encode(data.Writer, StubId, mConnectionHandler);
                ByteMarshaller.Encode(data.Writer, mModuleId, mConnectionHandler);
                IntMarshaller.Encode(data.Writer, (int)FunctionID.DOMAINCONFIGURATOR_GET_EMAIL_ADDRESS_WITH_LOGGED_IN_OPERATOR, mConnectionHandler); // Method Id
                Ixvera.Proglibs.Ipc2.StringMarshaller.Encode(data.Writer, authenticationUserPrincipalName, mConnectionHandler);
                Ixvera.Proglibs.Ipc2.StringMarshaller.Encode(data.Writer, plainTextPassword, mConnectionHandler);
                Ixvera.Proglibs.Ipc2.StringMarshaller.Encode(data.Writer, filter, mConnectionHandler);
                GetEmailAddressesReplyHandlerMarshaller.Encode(data.Writer, replyHandler, mConnectionHandler, mBrokers);
                
                ByteStream reply = mConnectionHandler.Send(data, false);
            
                 mConnectionHandler.Free(reply);
            }
            System.GC.KeepAlive(replyHandler);
            System.GC.KeepAlive(this);
        }
        
        
        public void GetDomainGroups(string domainName, string authenticationUserPrincipalName, string plainTextPassword, 
                                    IGetDomainGroupsReplyHandler replyHandler)
        {
            {
                int parameterSize = 9;
                // domainName leads here, ahead of the credentials, whereas in
                // GetEmailAddressWithLoggedInOperator the credentials lead. Keep each method's own
                // order when editing.
                parameterSize += Ixvera.Proglibs.Ipc2.StringMarshaller.SizeOf(domainName);
                parameterSize += Ixvera.Proglibs.Ipc2.StringMarshaller.SizeOf(authenticationUserPrincipalName);
                parameterSize += Ixvera.Proglibs.Ipc2.StringMarshaller.SizeOf(plainTextPassword);
                parameterSize += GetDomainGroupsReplyHandlerMarshaller.SizeOf(replyHandler);
                ByteStream data = mConnectionHandler.Allocate(parameterSize);
            
                IntMarshaller.Encode(data.Writer, StubId, mConnectionHandler);
                ByteMarshaller.Encode(data.Writer, mModuleId, mConnectionHandler);
                IntMarshaller.Encode(data.Writer, (int)FunctionID.DOMAINCONFIGURATOR_GET_DOMAIN_GROUPS, mConnectionHandler); // Method Id
                Ixvera.Proglibs.Ipc2.StringMarshaller.Encode(data.Writer, domainName, mConnectionHandler);
                Ixvera.Proglibs.Ipc2.StringMarshaller.Encode(data.Writer, authenticationUserPrincipalName, mConnectionHandler);
                Ixvera.Proglibs.Ipc2.StringMarshaller.Encode(data.Writer, plainTextPassword, mConnectionHandler);
                GetDomainGroupsReplyHandlerMarshaller.Encode(data.Writer, replyHandler, mConnectionHandler, mBrokers);
                
                ByteStream reply = mConnectionHandler.Send(data, false);
            
                 mConnectionHandler.Free(reply);
            }
            // As in every method of this proxy, only the interface argument and the proxy itself
            // are kept alive past the send.
            System.GC.KeepAlive(replyHandler);
            System.GC.KeepAlive(this);
        }
        
    }
}
