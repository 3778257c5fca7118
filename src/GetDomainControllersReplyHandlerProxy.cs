#pragma warning disable 1591

namespace Ixvera.IFace.Aai {
  using System.Collections.Generic;
  using Ixvera.Proglibs.Ipc2;

  /// <summary>
  ///   Proxy to send an invokation over network to the implementation of
  ///   IGetDomainControllersReplyHandler.
  /// </summary>
  internal class GetDomainControllersReplyHandlerProxy : IGetDomainControllersReplyHandler, IProxy {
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

    internal GetDomainControllersReplyHandlerProxy(int stubId, ConnectionHandler connectionHandler, IInterfaceBrokers brokers) {
      StubId = stubId;
      mConnectionHandler = connectionHandler;
      mModuleId = mConnectionHandler.GetModuleId("aai");
      mBrokers = brokers;
    }


    /// <summary>
    /// The finalizer releases the remote reference if ReleaseReferences was never called; errors
    /// are ignored so they cannot end the process.
    /// </summary>
    ~GetDomainControllersReplyHandlerProxy() {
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
      // The flag is set before sending, so a later finalizer run does nothing even if the release
      // below throws.
      mDisposed = true;

      if (mConnectionHandler.IsConnected) {
        // Check if connection is live. For example, when large map has been sent to remote and decoded there,
        // then the remote will attempt (in its destructor) to dispose of the proxy. However, the remote will not
        // know that the map in turn has proxy inside, so the local side will attempt to dispose of the proxy.

        ByteStream __stream = mConnectionHandler.Allocate(13);
        IntMarshaller.Encode(__stream.Writer, StubId, mConnectionHandler);
        ByteMarshaller.Encode(__stream.Writer, mModuleId, mConnectionHandler);
        IntMarshaller.Encode(__stream.Writer, (int)(FunctionID.GETDOMAINCONTROLLERSREPLYHANDLER__REMOVE_REF), mConnectionHandler); // Method tag and no exceptions
        IntMarshaller.Encode(__stream.Writer, mReferenceCount, mConnectionHandler);

        ByteStream __recvStream = mConnectionHandler.Send(__stream, true);
        mConnectionHandler.Free(__recvStream);
      }
      // The proxy is always removed locally, even when the connection is gone and no release could
      // be sent.
      mConnectionHandler.RemoveProxy(StubId);
    }

    public void IncreaseReferenceCount() {
      lock (this) { ++mReferenceCount;
    }
    }





    //                                         Public methods inherited from IGetDomainControllersReplyHandler
    /////////////////////////////////////////////////////////////////////////////////////

    public void Done(List<DomainController> sortedControllers) {

      // Example: Done with a list whose encoding takes L bytes needs 9 + L bytes.
      int __capacity = 9; // 4 for Instance id, 1 for module, 4 for function id
      __capacity += DomainControllerListMarshaller.SizeOf(sortedControllers);
      ByteStream __stream = mConnectionHandler.Allocate(__capacity);
      IntMarshaller.Encode(__stream.Writer, StubId, mConnectionHandler);
      ByteMarshaller.Encode(__stream.Writer, mModuleId, mConnectionHandler);
      IntMarshaller.Encode(__stream.Writer, (int)(FunctionID.GETDOMAINCONTROLLERSREPLYHANDLER_DONE), mConnectionHandler); // Method tag and no exceptions
      DomainControllerListMarshaller.Encode(__stream.Writer, sortedControllers, mConnectionHandler, mBrokers);
      // Done waits for a reply, so the client has received the controller list before the call
      // returns.
      ByteStream __recvStream = mConnectionHandler.Send(__stream, true);

      // Signal done with receive stream
      mConnectionHandler.Free(__recvStream);

      // Signal to GC that we are still using the connection handler
      System.GC.KeepAlive(this);
    }



  }
}
