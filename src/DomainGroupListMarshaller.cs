using System.Collections.Generic;
using System.IO;
using System.Linq;
using Ixvera.Proglibs.Ipc2;

namespace Ixvera.IFace.Aai {
  /// <summary>
  /// Marshalling for list of DomainGroup
  /// </summary>
  public static class DomainGroupListMarshaller {
    
    #region public static int SizeOf(List<DomainGroup> value)

    /// <summary>
    /// Calculates size of a value in bytes when encoded.
    /// </summary>
    /// <param name="value">The value</param>
    /// <returns>The number of bytes</returns>
    public static int SizeOf(List<DomainGroup> value) {
      // The size is the 4-byte count plus DomainGroupMarshaller.SizeOf for each group. An empty
      // list is 4 bytes.
      int size = 4; /* for the count of number of DomainGroup in the list */
      foreach (DomainGroup d in value) {
        size += DomainGroupMarshaller.SizeOf(d);
      }
      return size;
    }

    #endregion

    #region public static void Encode(BinaryWriter toSend, List<DomainGroup> domainGroupList)

    /// <summary>
    /// Writes the object to the given output stream.
    /// </summary>
    /// <param name="toSend">The stream to write bytes to.</param>
    /// <param name="domainGroupList">The object to write to the stream.</param>
    public static void Encode(BinaryWriter toSend, List<DomainGroup> domainGroupList, ConnectionHandler ch, IInterfaceBrokers brokers) {
      // The count and the groups are written from the same copied list, so they match.
      var listToSend = new List<DomainGroup>(domainGroupList);
      int countDomainGroupList = listToSend.Count;
      // The count prefix must come before the groups, in the order Decode expects.
      toSend.Write(countDomainGroupList);
      foreach (DomainGroup d in listToSend) {
        DomainGroupMarshaller.Encode(toSend, d, ch, brokers);
      }
    }

    #endregion

    #region public static List<DomainGroup> Decode(BinaryReader data, ConnectionHandler ch)

    /// <summary>
    /// Decodes an List<DomainGroup> from a BinaryReader.
    /// </summary>
    /// <returns>The decoded object.</returns>
    public static List<DomainGroup> Decode(BinaryReader data, ConnectionHandler ch, IInterfaceBrokers brokers) {
      // A negative count is rejected with InvalidDataException. A count of zero gives an empty
      // list.
      int size = data.ReadInt32();
      if (size < 0) {
        throw new InvalidDataException("Negative list count: " + size);
      }
      List<DomainGroup> items = new List<DomainGroup>();
      for (int i = 0; i < size; i++) {
        items.Add(DomainGroupMarshaller.Decode(data, ch, brokers));
      }
      return items;
    }

    #endregion

  }

}
