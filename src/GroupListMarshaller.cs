using System.Collections.Generic;
using System.IO;
using System.Linq;
using Ixvera.Proglibs.Ipc2;

namespace Ixvera.IFace.Aai {
  /// <summary>
  /// Marshalling for list of Group
  /// </summary>
  public static class GroupListMarshaller {
    
    #region public static int SizeOf(List<Group> value)

    /// <summary>
    /// Calculates size of a value in bytes when encoded.
    /// </summary>
    /// <param name="value">The value</param>
    /// <returns>The number of bytes</returns>
    public static int SizeOf(List<Group> value) {
      // The size is the 4-byte count plus GroupMarshaller.SizeOf for each group. An empty list
      // comes to 4.
      int size = 4; /* for the count of number of Group in the list */
      foreach (Group g in value) {
        size += GroupMarshaller.SizeOf(g);
      }
      return size;
    }

    #endregion

    #region public static void Encode(BinaryWriter toSend, List<Group> groupList)

    /// <summary>
    /// Writes the object to the given output stream.
    /// </summary>
    /// <param name="toSend">The stream to write bytes to.</param>
    /// <param name="groupList">The object to write to the stream.</param>
    public static void Encode(BinaryWriter toSend, List<Group> groupList, ConnectionHandler ch, IInterfaceBrokers brokers) {
      // A copy is encoded so that the count and the groups that follow it agree.
      var listToSend = new List<Group>(groupList);
      int countGroupList = listToSend.Count;
      // The count is written before the groups, in the order Decode reads them.
      toSend.Write(countGroupList);
      foreach (Group g in listToSend) {
        GroupMarshaller.Encode(toSend, g, ch, brokers);
      }
    }

    #endregion

    #region public static List<Group> Decode(BinaryReader data, ConnectionHandler ch)

    /// <summary>
    /// Decodes an List<Group> from a BinaryReader.
    /// </summary>
    /// <returns>The decoded object.</returns>
    public static List<Group> Decode(BinaryReader data, ConnectionHandler ch, IInterfaceBrokers brokers) {
      // A negative count is refused. A count of zero yields an empty group list.
      int size = data.ReadInt32();
      if (size < 0) {
        throw new InvalidDataException("Negative list count: " + size);
      }
      List<Group> items = new List<Group>();
      for (int i = 0; i < size; i++) {
        items.Add(GroupMarshaller.Decode(data, ch, brokers));
      }
      return items;
    }

    #endregion

  }

}
