#pragma warning disable 1591

namespace Ixvera.IFace.Aai {
  using System.Collections.Generic;
  using Ixvera.Proglibs.Ipc2;

  /// <summary>
  ///   Proxy to send an invokation over network to the implementation of
  ///   IDomainNotifications.
  /// </summary>
  internal class DomainNotificationsProxy : IDomainNotifications, IProxy {
    //                                         Members
    /////////////////////////////////////////////////////////////////////////

    /// <summary> Set to true once object is disposed of. </summary>
    private bool mDisposed;

    /// <summary> @see IProxy#StubId </summary>
    public int StubId { get; }

    /// <summary> Connection to send invocations on. </summary>
    private ConnectionHandler mConnectionHandler;

    /// <summary> Module Id. </summary>
    private byte mModuleId;

    /// <summary> Brokers this proxy uses to create related objects. </summary>
    private readonly IInterfaceBrokers mBrokers;

    /// <summary> Counter of calls to increase reference count. </summary>
    private int mReferenceCount = 1;


    //                                         Construction & Destruction
    /////////////////////////////////////////////////////////////////////////

    internal DomainNotificationsProxy(int stubId, ConnectionHandler connectionHandler, IInterfaceBrokers brokers) {
      StubId = stubId;
      mConnectionHandler = connectionHandler;
      mModuleId = mConnectionHandler.GetModuleId("aai");
      mBrokers = brokers;
    }


    /// <summary>
    /// The finalizer releases the remote reference if no one did it explicitly; exceptions are
    /// swallowed because throwing on the finalizer thread would end the process.
    /// </summary>
    ~DomainNotificationsProxy() {
      try {
        if (!mDisposed) {
          ReleaseReferences();
        }
      } catch (System.Exception) {
        // Ignore all exceptions, because in a destructor an exception will lead to call to terminate()
        // which most likely will shutdown everything.
      }
    }


    //                                         Public methods inherited from IProxy
    ///////////////////////////////////////////////////////////////////////////////

    public void ReleaseReferences() {
      // Setting the flag first keeps the finalizer from releasing a second time after an explicit
      // call, even if the send below throws.
      mDisposed = true;

      // With the connection down no message is sent, but the proxy is still removed from the local
      // table below.
      if (mConnectionHandler.IsConnected) {
        // Check if connection is live. For example, when large map has been sent to remote and decoded there,
        // then the remote will attempt (in its destructor) to dispose of the proxy. However, the remote will not
        // know that the map in turn has proxy inside, so the local side will attempt to dispose of the proxy.

        ByteStream __stream = mConnectionHandler.Allocate(13);
        IntMarshaller.Encode(__stream.Writer, StubId, mConnectionHandler);
        ByteMarshaller.Encode(__stream.Writer, mModuleId, mConnectionHandler);
        IntMarshaller.Encode(__stream.Writer, (int)(FunctionID.DOMAINNOTIFICATIONS__REMOVE_REF), mConnectionHandler); // Method tag and no exceptions
        // The whole accumulated count is sent, so the stub drops every reference this proxy holds
        // in one message.
        IntMarshaller.Encode(__stream.Writer, mReferenceCount, mConnectionHandler);

        // This send waits for a reply, so the stub has applied the decrement before the proxy is
        // removed locally.
        ByteStream __recvStream = mConnectionHandler.Send(__stream, true);
        mConnectionHandler.Free(__recvStream);
      }
      mConnectionHandler.RemoveProxy(StubId);
    }

    public void IncreaseReferenceCount() {
      // The proxy may be handed out again from several threads while it is alive, so the increment
      // is locked.
      lock (this) { ++mReferenceCount;
    }
    }





    //                                         Public methods inherited from IDomainNotifications
    /////////////////////////////////////////////////////////////////////////////////////

    public void DomainAdded(int id, Domain addedDomain) {

      // Example: DomainAdded with a domain of size D needs 9 + 4 + D bytes.
      int __capacity = 9; // 4 for Instance id, 1 for module, 4 for function id
      __capacity += IntMarshaller.SizeOf(id);
      __capacity += DomainMarshaller.SizeOf(addedDomain);
      ByteStream __stream = mConnectionHandler.Allocate(__capacity);
      IntMarshaller.Encode(__stream.Writer, StubId, mConnectionHandler);
      ByteMarshaller.Encode(__stream.Writer, mModuleId, mConnectionHandler);
      IntMarshaller.Encode(__stream.Writer, (int)(FunctionID.DOMAINNOTIFICATIONS_DOMAIN_ADDED), mConnectionHandler); // Method tag and no exceptions
      IntMarshaller.Encode(__stream.Writer, id, mConnectionHandler);
      DomainMarshaller.Encode(__stream.Writer, addedDomain, mConnectionHandler, mBrokers);
      // Added and changed notifications are sent without waiting for a reply, unlike
      // DomainsRemoved below, which waits.
      ByteStream __recvStream = mConnectionHandler.Send(__stream, false);

      // Signal done with receive stream
      mConnectionHandler.Free(__recvStream);

      // Signal to GC that we are still using the connection handler
      System.GC.KeepAlive(this);
    }




    public void DomainChanged(int id, Domain changedDomain) {

      int __capacity = 9; // 4 for Instance id, 1 for module, 4 for function id
      __capacity += IntMarshaller.SizeOf(id);
      __capacity += DomainMarshaller.SizeOf(changedDomain);
      ByteStream __stream = mConnectionHandler.Allocate(__capacity);
      IntMarshaller.Encode(__stream.Writer, StubId, mConnectionHandler);
      ByteMarshaller.Encode(__stream.Writer, mModuleId, mConnectionHandler);
      IntMarshaller.Encode(__stream.Writer, (int)(FunctionID.DOMAINNOTIFICATIONS_DOMAIN_CHANGED), mConnectionHandler); // Method tag and no exceptions
      IntMarshaller.Encode(__stream.Writer, id, mConnectionHandler);
      DomainMarshaller.Encode(__stream.Writer, changedDomain, mConnectionHandler, mBrokers);
      ByteStream __recvStream = mConnectionHandler.Send(__stream, false);

      // Signal done with receive stream
      mConnectionHandler.Free(__recvStream);

      // Signal to GC that we are still using the connection handler
      System.GC.KeepAlive(this);
    }




    public void DomainsRemoved(List<int> ids) {

      int __capacity = 9; // 4 for Instance id, 1 for module, 4 for function id
      __capacity += IntegerListMarshaller.SizeOf(ids);
      ByteStream __stream = mConnectionHandler.Allocate(__capacity);
      IntMarshaller.Encode(__stream.Writer, StubId, mConnectionHandler);
      ByteMarshaller.Encode(__stream.Writer, mModuleId, mConnectionHandler);
      IntMarshaller.Encode(__stream.Writer, (int)(FunctionID.DOMAINNOTIFICATIONS_DOMAINS_REMOVED), mConnectionHandler); // Method tag and no exceptions
      IntegerListMarshaller.Encode(__stream.Writer, ids, mConnectionHandler, mBrokers);
      // This notification is sent and waited for, so the subscriber has handled the removal before
      // the call returns.
      ByteStream __recvStream = mConnectionHandler.Send(__stream, true);

      // Signal done with receive stream
      mConnectionHandler.Free(__recvStream);

      // Signal to GC that we are still using the connection handler
      System.GC.KeepAlive(this);
    }



  }
}
