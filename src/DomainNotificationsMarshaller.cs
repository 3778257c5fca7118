using System.IO;
using Ipc = Ixvera.Proglibs.Ipc2;

namespace Ixvera.IFace.Aai {
  /// <summary>
  /// Sends or receives an IDomainNotifications over the wire
  /// </summary>
  public static class DomainNotificationsMarshaller {
    /// <summary>
    /// Every callback is sent as a single 32-bit stub id, whatever the object is, so the size is
    /// fixed at 4 bytes.
    /// </summary>
    public static int SizeOf(IDomainNotifications value) {
      return 4; // sizeof(int)
    }

    /// <summary>
    /// Mashalls (sends) an DomainNotifications over the wire
    /// </summary>
    /// /// <param name="toSend">Stream to send DomainNotifications to</param>
    /// <param name="domainNotifications">DomainNotifications to marshall</param>
    /// <param name="ch">Connection handler for this DomainNotifications</param>
    /// <param name="brokers">IInterfaceBrokers for this DomainNotifications</param>
    public static void Encode(BinaryWriter toSend, IDomainNotifications domainNotifications, Ipc.ConnectionHandler ch, IInterfaceBrokers brokers) {
      // On the server the callback is always a proxy for a client-side object, so its existing
      // stub id is sent back; a non-proxy value here would make the cast yield null.
      if (ch.IsServer) {
        Ipc.IProxy proxy = domainNotifications as Ipc.IProxy;
        toSend.Write(proxy.StubId);
      } else {
        // On the client a stub is exported for the local object, or reused if one already exists
        // for the same key, so the server receives a stable id.
        Ipc.IStub stub = ch.GetOrCreateStub(domainNotifications, typeof(IDomainNotifications), (key, id, handler) =>
          brokers.Aai.MakeDomainNotificationsStub(key, id, handler, brokers, domainNotifications));
        toSend.Write(stub.Id);
      }
    }

    /// <summary>
    /// Demarshalls (receives) an DomainNotifications from a stream and takes care of any marshalling headers
    /// </summary>
    /// <param name="data">Data to demarshall DomainNotifications from</param>
    /// <param name="ch">Connection handler for this DomainNotifications</param>
    /// <param name="brokers">IInterfaceBrokers for this DomainNotifications</param>
    public static IDomainNotifications Decode(BinaryReader data, Ipc.ConnectionHandler ch, IInterfaceBrokers brokers) {
      IDomainNotifications domainNotifications = null;

      // The id is read before branching because both sides send the same 4-byte form; only how it
      // is resolved differs.
      int stubId = data.ReadInt32();
      if (ch.IsServer) {
        // The server turns the id into a proxy, reusing an existing one for the same id so
        // reference counting stays per proxy.
        domainNotifications = ch.GetOrCreateProxy(stubId, (id, handler) => brokers.Aai.MakeDomainNotificationsProxy(id, handler, brokers)) as IDomainNotifications;
      } else {
        // The client receives back an id it exported itself, so it looks up its own stub and
        // unwraps the original instance.
        Ipc.IStub stub = ch.GetStub(stubId);
        domainNotifications = brokers.Aai.GetDomainNotificationsInstance(stub);
      }

      return domainNotifications;
    }
  }
}
