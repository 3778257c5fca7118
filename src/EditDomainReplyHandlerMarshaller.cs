using System.IO;
using Ipc = Ixvera.Proglibs.Ipc2;

namespace Ixvera.IFace.Aai {
  /// <summary>
  /// Sends or receives an IEditDomainReplyHandler over the wire
  /// </summary>
  public static class EditDomainReplyHandlerMarshaller {
    /// <summary>
    /// A reply handler always travels as a 4-byte id, so its size is fixed.
    /// </summary>
    public static int SizeOf(IEditDomainReplyHandler value) {
      return 4; // sizeof(int)
    }

    /// <summary>
    /// Mashalls (sends) an EditDomainReplyHandler over the wire
    /// </summary>
    /// /// <param name="toSend">Stream to send EditDomainReplyHandler to</param>
    /// <param name="editDomainReplyHandler">EditDomainReplyHandler to marshall</param>
    /// <param name="ch">Connection handler for this EditDomainReplyHandler</param>
    /// <param name="brokers">IInterfaceBrokers for this EditDomainReplyHandler</param>
    public static void Encode(BinaryWriter toSend, IEditDomainReplyHandler editDomainReplyHandler, Ipc.ConnectionHandler ch, IInterfaceBrokers brokers) {
      // The server can only pass on handlers it got from the client, so the value must be a proxy;
      // otherwise the cast yields null.
      if (ch.IsServer) {
        Ipc.IProxy proxy = editDomainReplyHandler as Ipc.IProxy;
        toSend.Write(proxy.StubId);
      } else {
        // The client exports its handler as a stub, reusing one already made for the same object,
        // so repeated sends use the same id.
        Ipc.IStub stub = ch.GetOrCreateStub(editDomainReplyHandler, typeof(IEditDomainReplyHandler), (key, id, handler) =>
          brokers.Aai.MakeEditDomainReplyHandlerStub(key, id, handler, brokers, editDomainReplyHandler));
        toSend.Write(stub.Id);
      }
    }

    /// <summary>
    /// Demarshalls (receives) an EditDomainReplyHandler from a stream and takes care of any marshalling headers
    /// </summary>
    /// <param name="data">Data to demarshall EditDomainReplyHandler from</param>
    /// <param name="ch">Connection handler for this EditDomainReplyHandler</param>
    /// <param name="brokers">IInterfaceBrokers for this EditDomainReplyHandler</param>
    public static IEditDomainReplyHandler Decode(BinaryReader data, Ipc.ConnectionHandler ch, IInterfaceBrokers brokers) {
      IEditDomainReplyHandler editDomainReplyHandler = null;

      // Both sides send the same 4-byte id; the branch below only changes how it is resolved.
      int stubId = data.ReadInt32();
      if (ch.IsServer) {
        // On the server the id becomes a proxy, reused if one exists for this id, so the result
        // goes back to the client.
        editDomainReplyHandler = ch.GetOrCreateProxy(stubId, (id, handler) => brokers.Aai.MakeEditDomainReplyHandlerProxy(id, handler, brokers)) as IEditDomainReplyHandler;
      } else {
        // The client receives one of its own stub ids and unwraps the original handler from that
        // stub.
        Ipc.IStub stub = ch.GetStub(stubId);
        editDomainReplyHandler = brokers.Aai.GetEditDomainReplyHandlerInstance(stub);
      }

      return editDomainReplyHandler;
    }
  }
}
