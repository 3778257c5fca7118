/*
 * Receives the Done reply sent by GetDomainControllersReplyHandlerProxy, decodes the sorted
 * controller list and passes it to the local handler. It then acknowledges with an empty stream.
 * Apart from Done, only REMOVE_REF is handled. REMOVE_REF lowers the stub's count through the
 * connection handler by the amount the proxy accumulated.
 */
#pragma warning disable 1591

namespace Ixvera.IFace.Aai {
  using System.Collections.Generic;
  using Ixvera.Proglibs.Ipc2;
  using Ixvera.Proglibs.Dus;

  /// <summary>
  ///   Stub for GetDomainControllersReplyHandler. Contains tags for remote inderface
  ///   as well as internal book-keeping variables for the stub.
  /// </summary>
  internal class GetDomainControllersReplyHandlerStub : IStub {
    internal GetDomainControllersReplyHandlerStub(
        object key,
        int id,
        ConnectionHandler ch,
        IInterfaceBrokers brokers,
        IGetDomainControllersReplyHandler instance) {
      mModuleId = ch.GetModuleId("aai");
      Key = key;
      Id = id;
      mConnection = ch;
      mBrokers = brokers;
      Instance = instance;
    }

    internal IGetDomainControllersReplyHandler Instance { get; }

    public int Id { get; }

    public object Key { get; }

    private readonly byte mModuleId;
    private readonly ConnectionHandler mConnection;
    private readonly IInterfaceBrokers mBrokers;
    private int mReferenceCount = 1;

    /// <summary>
    /// Every method id is logged, Done and REMOVE_REF included.
    /// </summary>
    public bool LogCall(int methodId) {
      return true;
    }

    public ByteStream Receive(ByteStream data, ConnectionHandler ch) {
      ByteStream resultStream = null;
      ByteMarshaller.Decode(data.Reader, ch); // Module Id.
      int methodId = IntMarshaller.Decode(data.Reader, ch);
      FunctionID function = (FunctionID)methodId;
      switch (function) {
        case FunctionID.GETDOMAINCONTROLLERSREPLYHANDLER__REMOVE_REF: {
          int amount = IntMarshaller.Decode(data.Reader, ch);
          DecreaseReferenceCountLocked(amount);
          resultStream = ch.Allocate(0);
          ch.Free(data);
          break;
        }
        case FunctionID.GETDOMAINCONTROLLERSREPLYHANDLER_DONE: {
          // The list is decoded in full before the request stream is freed.
          List<DomainController> sortedControllers = DomainControllerListMarshaller.Decode(data.Reader, ch, mBrokers);
          ch.Free(data);
          Instance.Done(sortedControllers);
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

    /// <summary>
    /// Example: a fresh stub at 1 that gets a REMOVE_REF with amount 1 returns 0.
    /// </summary>
    public int DecreaseReferenceCount(int amount) {
      mReferenceCount -= amount;
      Dus.Assert(mReferenceCount >= 0, "Negative reference count");
      return mReferenceCount;
    }

    private void DecreaseReferenceCountLocked(int amount) {
      // Passes the stub and its interface type to the connection handler, which decides how the
      // count is lowered.
      mConnection.DecreaseStubReferenceCount(this, amount, typeof(IGetDomainControllersReplyHandler));
    }
  }
}
