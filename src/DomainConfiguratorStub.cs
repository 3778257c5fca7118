/*
 * Receives IDomainConfigurator calls from a connection, decodes their arguments and runs them on a
 * local implementation. The connection handler passes Receive a request stream. Receive reads a
 * module byte and a method id, then decodes the arguments in a fixed order, frees the request and
 * calls Instance. Every handled method answers with a zero-length stream, so any result has to go
 * back through the reply handler decoded with the arguments. A reference count starts at one, and
 * REMOVE_REF messages lower it through the connection handler.
 */
#pragma warning disable 1591

namespace Ixvera.IFace.Aai {
  using System.Collections.Generic;
  using System;
  using Ixvera.Proglibs.Ipc2;
  using Ixvera.Proglibs.Dus;

  /// <summary>
  ///   Stub for DomainConfigurator. Contains tags for remote inderface
  ///   as well as internal book-keeping variables for the stub.
  /// </summary>
  internal class DomainConfiguratorStub : IStub {
    /// <summary>
    /// The module id is looked up once here by the name "aai". Every other value is stored as
    /// given.
    /// </summary>
    internal DomainConfiguratorStub(
        object key,
        int id,
        ConnectionHandler ch,
        IInterfaceBrokers brokers,
        IDomainConfigurator instance) {
      mModuleId = ch.GetModuleId("aai");
      Key = key;
      Id = id;
      mConnection = ch;
      mBrokers = brokers;
      Instance = instance;
    }

    /// <summary>
    /// Local implementation that each decoded call is forwarded to.
    /// </summary>
    internal IDomainConfigurator Instance { get; }

    public int Id { get; }

    public object Key { get; }

    private readonly byte mModuleId;
    private readonly ConnectionHandler mConnection;
    private readonly IInterfaceBrokers mBrokers;
    /// <summary>
    /// Starts at one. IncreaseReferenceCount adds one, and DecreaseReferenceCount subtracts
    /// whatever amount a REMOVE_REF carries.
    /// </summary>
    private int mReferenceCount = 1;

    /// <summary>
    /// Returns false for the six methods whose arguments include a Domain or a plain-text password:
    /// add, update, test, authenticate, e-mail lookup with a logged-in operator, and domain groups.
    /// Every other id returns true, including ids this stub does not handle.
    /// </summary>
    public bool LogCall(int methodId) {
      bool ret = true;
      FunctionID function = (FunctionID)methodId;
      switch (function) {
        // No logging:
        case FunctionID.DOMAINCONFIGURATOR_ADD_DOMAIN:
        case FunctionID.DOMAINCONFIGURATOR_UPDATE_DOMAIN:
        case FunctionID.DOMAINCONFIGURATOR_TEST_DOMAIN:
        case FunctionID.DOMAINCONFIGURATOR_AUTHENTICATE_USER:
        case FunctionID.DOMAINCONFIGURATOR_GET_EMAIL_ADDRESS_WITH_LOGGED_IN_OPERATOR:
        case FunctionID.DOMAINCONFIGURATOR_GET_DOMAIN_GROUPS: {
          ret = false;
          break;
        }
        // Logging:
        default: {
          ret = true;
          break;
        }
      }
      return ret;
    }

    /// <summary>
    /// For example, a DELETE_DOMAINS request holds an int list and then a reply handler id. Both
    /// are read in that order, the request is freed, DeleteDomains runs, and a zero-length stream
    /// is returned as the acknowledgement.
    /// </summary>
    public ByteStream Receive(ByteStream data, ConnectionHandler ch) {
      ByteStream resultStream = null;
      // The module byte is read only to move the reader on to the method id.
      ByteMarshaller.Decode(data.Reader, ch); // Module Id.
      int methodId = IntMarshaller.Decode(data.Reader, ch);
      FunctionID function = (FunctionID)methodId;
      switch (function) {
        // Amount is how many references the remote side gives up at once. Here the request is
        // freed after the decrease, not before.
        case FunctionID.DOMAINCONFIGURATOR__REMOVE_REF: {
          int amount = IntMarshaller.Decode(data.Reader, ch);
          DecreaseReferenceCountLocked(amount);
          resultStream = ch.Allocate(0);
          ch.Free(data);
          break;
        }
        case FunctionID.DOMAINCONFIGURATOR_SUBSCRIBE: {
          string clientName = StringMarshaller.Decode(data.Reader, ch);
          // On a server connection the marshaller turns the sent stub id into a proxy.
          // Notifications that Instance raises on it therefore travel back over ch.
          IDomainNotifications notifications = DomainNotificationsMarshaller.Decode(data.Reader, ch, mBrokers);
          // The request is freed as soon as every argument is decoded, before Instance runs.
          ch.Free(data);
          Instance.Subscribe(clientName, notifications);
          // Zero bytes means no return value and no declared exceptions, so the reply only
          // acknowledges the call.
          int returnSize = 0; // return type size + handled exceptions
          resultStream = ch.Allocate(returnSize);
          break;
        }
        case FunctionID.DOMAINCONFIGURATOR_UNSUBSCRIBE: {
          // Decoded the same way as in SUBSCRIBE, from the stub id the client sent.
          IDomainNotifications notifications = DomainNotificationsMarshaller.Decode(data.Reader, ch, mBrokers);
          ch.Free(data);
          Instance.Unsubscribe(notifications);
          int returnSize = 0; // return type size + handled exceptions
          resultStream = ch.Allocate(returnSize);
          break;
        }
        case FunctionID.DOMAINCONFIGURATOR_GET_DOMAIN_CONTROLLERS: {
          string domainName = StringMarshaller.Decode(data.Reader, ch);
          IGetDomainControllersReplyHandler replyHandler = GetDomainControllersReplyHandlerMarshaller.Decode(data.Reader, ch, mBrokers);
          ch.Free(data);
          Instance.GetDomainControllers(domainName, replyHandler);
          int returnSize = 0; // return type size + handled exceptions
          resultStream = ch.Allocate(returnSize);
          break;
        }
        case FunctionID.DOMAINCONFIGURATOR_ADD_DOMAIN: {
          Domain newDomain = DomainMarshaller.Decode(data.Reader, ch, mBrokers);
          IEditDomainReplyHandler replyHandler = EditDomainReplyHandlerMarshaller.Decode(data.Reader, ch, mBrokers);
          ch.Free(data);
          Instance.AddDomain(newDomain, replyHandler);
          int returnSize = 0; // return type size + handled exceptions
          resultStream = ch.Allocate(returnSize);
          break;
        }
        case FunctionID.DOMAINCONFIGURATOR_UPDATE_DOMAIN: {
          // Fields are read by position with no tags. So the id, the Domain and the handler must
          // arrive in exactly this order.
          int id = IntMarshaller.Decode(data.Reader, ch);
          Domain domain = DomainMarshaller.Decode(data.Reader, ch, mBrokers);
          IEditDomainReplyHandler replyHandler = EditDomainReplyHandlerMarshaller.Decode(data.Reader, ch, mBrokers);
          ch.Free(data);
          Instance.UpdateDomain(id, domain, replyHandler);
          int returnSize = 0; // return type size + handled exceptions
          resultStream = ch.Allocate(returnSize);
          break;
        }
        case FunctionID.DOMAINCONFIGURATOR_DELETE_DOMAINS: {
          // The whole list is decoded before the handler id, matching the order of the
          // DeleteDomains arguments.
          List<int> idsToDelete = IntegerListMarshaller.Decode(data.Reader, ch, mBrokers);
          IReplyHandler replyHandler = ReplyHandlerMarshaller.Decode(data.Reader, ch, mBrokers);
          ch.Free(data);
          Instance.DeleteDomains(idsToDelete, replyHandler);
          int returnSize = 0; // return type size + handled exceptions
          resultStream = ch.Allocate(returnSize);
          break;
        }
        case FunctionID.DOMAINCONFIGURATOR_TEST_DOMAIN: {
          // Three strings come before the Domain: user name, password and user id. Swapping any
          // two would still decode, but with the values in the wrong places.
          string username = StringMarshaller.Decode(data.Reader, ch);
          string plainTextPassword = StringMarshaller.Decode(data.Reader, ch);
          string userId = StringMarshaller.Decode(data.Reader, ch);
          Domain domain = DomainMarshaller.Decode(data.Reader, ch, mBrokers);
          ITestDomainReplyHandler replyHandler = TestDomainReplyHandlerMarshaller.Decode(data.Reader, ch, mBrokers);
          ch.Free(data);
          Instance.TestDomain(username, plainTextPassword, userId, domain, replyHandler);
          int returnSize = 0; // return type size + handled exceptions
          resultStream = ch.Allocate(returnSize);
          break;
        }
        case FunctionID.DOMAINCONFIGURATOR_AUTHENTICATE_USER: {
          string loginName = StringMarshaller.Decode(data.Reader, ch);
          string loginPassword = StringMarshaller.Decode(data.Reader, ch);
          string domainName = StringMarshaller.Decode(data.Reader, ch);
          IAuthenticateUserReplyHandler replyHandler = AuthenticateUserReplyHandlerMarshaller.Decode(data.Reader, ch, mBrokers);
          ch.Free(data);
          Instance.AuthenticateUser(loginName, loginPassword, domainName, replyHandler);
          int returnSize = 0; // return type size + handled exceptions
          resultStream = ch.Allocate(returnSize);
          break;
        }
        case FunctionID.DOMAINCONFIGURATOR_GET_EMAIL_ADDRESS_WITHOUT_LOGGED_IN_OPERATOR: {
          // The variant without a logged-in operator carries only the filter. The one below first
          // adds a principal name and a password.
          string filter = StringMarshaller.Decode(data.Reader, ch);
          IGetEmailAddressesReplyHandler emailReplyHandler = GetEmailAddressesReplyHandlerMarshaller.Decode(data.Reader, ch, mBrokers);
          ch.Free(data);
          Instance.GetEmailAddressWithoutLoggedInOperator(filter, emailReplyHandler);
          int returnSize = 0; // return type size + handled exceptions
          resultStream = ch.Allocate(returnSize);
          break;
        }
        case FunctionID.DOMAINCONFIGURATOR_GET_EMAIL_ADDRESS_WITH_LOGGED_IN_OPERATOR: {
          string authenticationUserPrincipalName = StringMarshaller.Decode(data.Reader, ch);
          string plainTextPassword = StringMarshaller.Decode(data.Reader, ch);
          string filter = StringMarshaller.Decode(data.Reader, ch);
          IGetEmailAddressesReplyHandler emailReplyHandler = GetEmailAddressesReplyHandlerMarshaller.Decode(data.Reader, ch, mBrokers);
          ch.Free(data);
          Instance.GetEmailAddressWithLoggedInOperator(authenticationUserPrincipalName, plainTextPassword, filter, emailReplyHandler);
          int returnSize = 0; // return type size + handled exceptions
          resultStream = ch.Allocate(returnSize);
          break;
        }
        case FunctionID.DOMAINCONFIGURATOR_GET_DOMAIN_GROUPS: {
          // Here the domain name comes first, ahead of the credentials. This order is not the same
          // as in the e-mail lookup.
          string domainName = StringMarshaller.Decode(data.Reader, ch);
          string authenticationUserPrincipalName = StringMarshaller.Decode(data.Reader, ch);
          string plainTextPassword = StringMarshaller.Decode(data.Reader, ch);
          IGetDomainGroupsReplyHandler replyHandler = GetDomainGroupsReplyHandlerMarshaller.Decode(data.Reader, ch, mBrokers);
          ch.Free(data);
          Instance.GetDomainGroups(domainName, authenticationUserPrincipalName, plainTextPassword, replyHandler);
          int returnSize = 0; // return type size + handled exceptions
          resultStream = ch.Allocate(returnSize);
          break;
        }
        default: {
          // Ids outside the switch go to Dus.Fatal. If Fatal returns, the result is still null.
          Dus.Fatal("Unsupported method: " + methodId); return resultStream;
        }
      } // switch

      return resultStream;
    }

    public void IncreaseReferenceCount() {
      // No lock is taken here.
      mReferenceCount++;
    }

    /// <summary>
    /// Example: count 1, then two increases, gives 3. A REMOVE_REF with amount 3 brings it to 0,
    /// and 0 is returned. An amount of 4 would make it -1 and fail the assert.
    /// </summary>
    public int DecreaseReferenceCount(int amount) {
      mReferenceCount -= amount;
      Dus.Assert(mReferenceCount >= 0, "Negative reference count");
      return mReferenceCount;
    }

    private void DecreaseReferenceCountLocked(int amount) {
      // Passes this stub and its interface type to the connection handler. The local count changes
      // only if that handler calls DecreaseReferenceCount.
      mConnection.DecreaseStubReferenceCount(this, amount, typeof(IDomainConfigurator));
    }
  }
}
