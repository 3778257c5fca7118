using System.Collections.Generic;
using System.IO;
using System.Linq;
using Ixvera.Proglibs.Ipc2;

namespace Ixvera.IFace.Aai {
  /// <summary>
  /// Marshalling for list of DomainController
  /// </summary>
  public static class DomainControllerListMarshaller {
    
    #region public static int SizeOf(List<DomainController> value)

    /// <summary>
    /// Calculates size of a value in bytes when encoded.
    /// </summary>
    /// <param name="value">The value</param>
    /// <returns>The number of bytes</returns>
    public static int SizeOf(List<DomainController> value) {
      // The size is the 4-byte count plus each controller's encoded size. For example, an empty
      // list is 4 bytes and the size grows by one item size per controller.
      int size = 4; /* for the count of number of DomainController in the list */
      foreach (DomainController d in value) {
        size += DomainControllerMarshaller.SizeOf(d);
      }
      return size;
    }

    #endregion

    #region public static void Encode(BinaryWriter toSend, List<DomainController> domainControllerList)

    /// <summary>
    /// Writes the object to the given output stream.
    /// </summary>
    /// <param name="toSend">The stream to write bytes to.</param>
    /// <param name="domainControllerList">The object to write to the stream.</param>
    public static void Encode(BinaryWriter toSend, List<DomainController> domainControllerList, ConnectionHandler ch, IInterfaceBrokers brokers) {
      // Taking the count from a copy keeps it consistent with the controllers that are written.
      var listToSend = new List<DomainController>(domainControllerList);
      int countDomainControllerList = listToSend.Count;
      // The count prefix precedes the controllers, because Decode reads it first to know how many
      // follow.
      toSend.Write(countDomainControllerList);
      foreach (DomainController d in listToSend) {
        DomainControllerMarshaller.Encode(toSend, d, ch, brokers);
      }
    }

    #endregion

    #region public static List<DomainController> Decode(BinaryReader data, ConnectionHandler ch)

    /// <summary>
    /// Decodes an List<DomainController> from a BinaryReader.
    /// </summary>
    /// <returns>The decoded object.</returns>
    public static List<DomainController> Decode(BinaryReader data, ConnectionHandler ch, IInterfaceBrokers brokers) {
      // A negative count throws InvalidDataException. A count of zero reads no controllers.
      int size = data.ReadInt32();
      if (size < 0) {
        throw new InvalidDataException("Negative list count: " + size);
      }
      List<DomainController> items = new List<DomainController>();
      for (int i = 0; i < size; i++) {
        items.Add(DomainControllerMarshaller.Decode(data, ch, brokers));
      }
      return items;
    }

    #endregion

  }

}
