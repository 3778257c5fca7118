/*
 * Receives DomainAdded, DomainChanged and DomainsRemoved messages written by
 * DomainNotificationsProxy and forwards them to a local IDomainNotifications. The proxy writes the
 * stub id, module byte, method id and then the arguments, and Receive begins reading at the module
 * byte. Every handled call answers with an empty stream. REMOVE_REF, sent by the proxy's
 * ReleaseReferences with the proxy's own count, lowers this stub's count through the connection
 * handler.
 */
#pragma warning disable 1591

namespace Ixvera.IFace.Aai {
  using System.Collections.Generic;
  using Ixvera.Proglibs.Ipc2;
  using Ixvera.Proglibs.Dus;

  /// <summary>
  ///   Stub for DomainNotifications. Contains tags for remote inderface
  ///   as well as internal book-keeping variables for the stub.
  /// </summary>
  internal class DomainNotificationsStub : IStub {
    internal DomainNotificationsStub(
        object key,
        int id,
        ConnectionHandler ch,
        IInterfaceBrokers brokers,
        IDomainNotifications instance) {
      mModuleId = ch.GetModuleId("aai");
      Key = key;
      Id = id;
      mConnection = ch;
      mBrokers = brokers;
      Instance = instance;
    }

    internal IDomainNotifications Instance { get; }

    public int Id { get; }

    public object Key { get; }

    private readonly byte mModuleId;
    private readonly ConnectionHandler mConnection;
    private readonly IInterfaceBrokers mBrokers;
    private int mReferenceCount = 1;

    /// <summary>
    /// Added and changed notifications, which carry a Domain, are not logged. DomainsRemoved,
    /// REMOVE_REF and unknown ids are logged.
    /// </summary>
    public bool LogCall(int methodId) {
      bool ret = true;
      FunctionID function = (FunctionID)methodId;
      switch (function) {
        // No logging:
        case FunctionID.DOMAINNOTIFICATIONS_DOMAIN_ADDED:
        case FunctionID.DOMAINNOTIFICATIONS_DOMAIN_CHANGED: {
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
    /// Example: DomainAdded(7, d) arrives as the DOMAIN_ADDED id, the int 7 and then d's encoding.
    /// The stub reads 7 and d, frees the request and calls Instance.DomainAdded(7, d).
    /// </summary>
    public ByteStream Receive(ByteStream data, ConnectionHandler ch) {
      ByteStream resultStream = null;
      ByteMarshaller.Decode(data.Reader, ch); // Module Id.
      int methodId = IntMarshaller.Decode(data.Reader, ch);
      FunctionID function = (FunctionID)methodId;
      switch (function) {
        case FunctionID.DOMAINNOTIFICATIONS__REMOVE_REF: {
          // Equals the proxy's count at release time: one plus one for each IncreaseReferenceCount
          // call on that proxy.
          int amount = IntMarshaller.Decode(data.Reader, ch);
          DecreaseReferenceCountLocked(amount);
          resultStream = ch.Allocate(0);
          ch.Free(data);
          break;
        }
        case FunctionID.DOMAINNOTIFICATIONS_DOMAIN_ADDED: {
          int id = IntMarshaller.Decode(data.Reader, ch);
          Domain addedDomain = DomainMarshaller.Decode(data.Reader, ch, mBrokers);
          // The request is released before the implementation runs.
          ch.Free(data);
          Instance.DomainAdded(id, addedDomain);
          int returnSize = 0; // return type size + handled exceptions
          resultStream = ch.Allocate(returnSize);
          break;
        }
        case FunctionID.DOMAINNOTIFICATIONS_DOMAIN_CHANGED: {
          int id = IntMarshaller.Decode(data.Reader, ch);
          Domain changedDomain = DomainMarshaller.Decode(data.Reader, ch, mBrokers);
          ch.Free(data);
          Instance.DomainChanged(id, changedDomain);
          int returnSize = 0; // return type size + handled exceptions
          resultStream = ch.Allocate(returnSize);
          break;
        }
        case FunctionID.DOMAINNOTIFICATIONS_DOMAINS_REMOVED: {
          // The list is fully decoded before the request is freed.
          List<int> ids = IntegerListMarshaller.Decode(data.Reader, ch, mBrokers);
          ch.Free(data);
          Instance.DomainsRemoved(ids);
          int returnSize = 0; // return type size + handled exceptions
          resultStream = ch.Allocate(returnSize);
          break;
        }
        default: {
          Dus.Fatal("Unsupported method: " + methodId); return resultStream;
        }
      } // switch

      return resultStream;
    }

    public void IncreaseReferenceCount() {
      mReferenceCount++;
    }

    public int DecreaseReferenceCount(int amount) {
      // Returns the remaining count. An amount larger than the current count fails the assert.
      mReferenceCount -= amount;
      Dus.Assert(mReferenceCount >= 0, "Negative reference count");
      return mReferenceCount;
    }

    private void DecreaseReferenceCountLocked(int amount) {
      mConnection.DecreaseStubReferenceCount(this, amount, typeof(IDomainNotifications));
    }
  }
}
