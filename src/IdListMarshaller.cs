using System.Collections.Generic;
using System.IO;
using System.Linq;
using Ixvera.Proglibs.Ipc2;

namespace Ixvera.IFace.Aai {
  /// <summary>
  /// Marshalling for list of number
  /// </summary>
  public static class IdListMarshaller {
    
    #region public static int SizeOf(List<int> value)

    /// <summary>
    /// Calculates size of a value in bytes when encoded.
    /// </summary>
    /// <param name="value">The value</param>
    /// <returns>The number of bytes</returns>
    public static int SizeOf(List<int> value) {
      // The 4 bytes match the Int32 count that Encode writes with BinaryWriter.Write(int), so this
      // sum has to change if the prefix format changes.
      int size = 4; /* for the count of number of integer in the list */
      foreach (int i in value) {
        size += IntMarshaller.SizeOf(i);
      }
      return size;
    }

    #endregion

    #region public static void Encode(BinaryWriter toSend, List<int> idList)

    /// <summary>
    /// Writes the object to the given output stream.
    /// </summary>
    /// <param name="toSend">The stream to write bytes to.</param>
    /// <param name="idList">The object to write to the stream.</param>
    public static void Encode(BinaryWriter toSend, List<int> idList, ConnectionHandler ch, IInterfaceBrokers brokers) {
      // The list is copied first, so the count written and the items that follow come from the
      // same snapshot.
      var listToSend = new List<int>(idList);
      int countIdList = listToSend.Count;
      // The count goes first because Decode reads it to know how many ints follow.
      toSend.Write(countIdList);
      foreach (int i in listToSend) {
        IntMarshaller.Encode(toSend, i, ch);
      }
    }

    #endregion

    #region public static List<int> Decode(BinaryReader data, ConnectionHandler ch)

    /// <summary>
    /// Decodes an List<int> from a BinaryReader.
    /// </summary>
    /// <returns>The decoded object.</returns>
    public static List<int> Decode(BinaryReader data, ConnectionHandler ch, IInterfaceBrokers brokers) {
      // A negative count is rejected before the loop runs, and a count of zero gives back an empty
      // list.
      int size = data.ReadInt32();
      if (size < 0) {
        throw new InvalidDataException("Negative list count: " + size);
      }
      // The item count is never checked against the bytes left, so a short stream fails inside the
      // read loop.
      List<int> items = new List<int>();
      for (int i = 0; i < size; i++) {
        items.Add(IntMarshaller.Decode(data, ch));
      }
      return items;
    }

    #endregion

  }

}
