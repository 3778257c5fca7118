using System.IO;
using Ipc = Ixvera.Proglibs.Ipc2;

namespace Ixvera.IFace.Aai {
  /// <summary>
  /// Sends or receives an IGetDomainControllersReplyHandler over the wire
  /// </summary>
  public static class GetDomainControllersReplyHandlerMarshaller {
    /// <summary>
    /// A reply handler travels as a 4-byte stub id, never as data.
    /// </summary>
    public static int SizeOf(IGetDomainControllersReplyHandler value) {
      return 4; // sizeof(int)
    }

    /// <summary>
    /// Mashalls (sends) an GetDomainControllersReplyHandler over the wire
    /// </summary>
    /// /// <param name="toSend">Stream to send GetDomainControllersReplyHandler to</param>
    /// <param name="getDomainControllersReplyHandler">GetDomainControllersReplyHandler to marshall</param>
    /// <param name="ch">Connection handler for this GetDomainControllersReplyHandler</param>
    /// <param name="brokers">IInterfaceBrokers for this GetDomainControllersReplyHandler</param>
    public static void Encode(BinaryWriter toSend, IGetDomainControllersReplyHandler getDomainControllersReplyHandler, Ipc.ConnectionHandler ch, IInterfaceBrokers brokers) {
      // The server only sends handlers it received from the client, so each one is a proxy that
      // already has the client's stub id.
      if (ch.IsServer) {
        Ipc.IProxy proxy = getDomainControllersReplyHandler as Ipc.IProxy;
        toSend.Write(proxy.StubId);
      } else {
        // The client exports its handler as a stub, reusing one already made for the same object,
        // and sends that stub's id.
        Ipc.IStub stub = ch.GetOrCreateStub(getDomainControllersReplyHandler, typeof(IGetDomainControllersReplyHandler), (key, id, handler) =>
          brokers.Aai.MakeGetDomainControllersReplyHandlerStub(key, id, handler, brokers, getDomainControllersReplyHandler));
        toSend.Write(stub.Id);
      }
    }

    /// <summary>
    /// Demarshalls (receives) an GetDomainControllersReplyHandler from a stream and takes care of any marshalling headers
    /// </summary>
    /// <param name="data">Data to demarshall GetDomainControllersReplyHandler from</param>
    /// <param name="ch">Connection handler for this GetDomainControllersReplyHandler</param>
    /// <param name="brokers">IInterfaceBrokers for this GetDomainControllersReplyHandler</param>
    public static IGetDomainControllersReplyHandler Decode(BinaryReader data, Ipc.ConnectionHandler ch, IInterfaceBrokers brokers) {
      IGetDomainControllersReplyHandler getDomainControllersReplyHandler = null;

      // The id is read the same way on both sides; the branch below only decides whether it names
      // a remote object or a local stub.
      int stubId = data.ReadInt32();
      if (ch.IsServer) {
        // The server wraps the client's stub id in a proxy; when the server calls Done on it, the
        // results go back across the connection.
        getDomainControllersReplyHandler = ch.GetOrCreateProxy(stubId, (id, handler) => brokers.Aai.MakeGetDomainControllersReplyHandlerProxy(id, handler, brokers)) as IGetDomainControllersReplyHandler;
      } else {
        // The client gets back an id it assigned itself, so it maps the id to its own stub and
        // recovers the original handler.
        Ipc.IStub stub = ch.GetStub(stubId);
        getDomainControllersReplyHandler = brokers.Aai.GetGetDomainControllersReplyHandlerInstance(stub);
      }

      return getDomainControllersReplyHandler;
    }
  }
}
