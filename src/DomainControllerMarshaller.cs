/*
 * Writes a DomainController as its hostname string followed by its port integer, and Decode reads
 * them back in that same order. Both fields are required, so there are no presence flags, and
 * SizeOf is simply the two field sizes added together.
 */
namespace Ixvera.IFace.Aai {
  using Ixvera.Proglibs.Ipc2;
  using System.IO;

  public static class DomainControllerMarshaller { 
    // Size Function
    public static int SizeOf(DomainController value) { 
      return 0 + StringMarshaller.SizeOf(value.Hostname) + IntMarshaller.SizeOf(value.Port);
    }

    // Assignment Function
    public static void Encode(BinaryWriter toSend,  DomainController item, ConnectionHandler ch, IInterfaceBrokers brokers) { 
      StringMarshaller.Encode(toSend, item.Hostname, ch);
      IntMarshaller.Encode(toSend, item.Port, ch);
    } 

    // Dissasembly Function
    public static DomainController Decode(BinaryReader data, ConnectionHandler ch, IInterfaceBrokers brokers) { 
      DomainController __res = new DomainController();
      __res.Hostname = StringMarshaller.Decode(data, ch);
      __res.Port = IntMarshaller.Decode(data, ch);
      return __res;
    } 
  }
}
