using System.Collections.Generic;
using System.IO;
using System.Linq;
using Ixvera.Proglibs.Ipc2;

namespace Ixvera.IFace.Aai {
  /// <summary>
  /// Marshalling for list of number
  /// </summary>
  public static class IntegerListMarshaller {
    
    #region public static int SizeOf(List<int> value)

    /// <summary>
    /// Calculates size of a value in bytes when encoded.
    /// </summary>
    /// <param name="value">The value</param>
    /// <returns>The number of bytes</returns>
    public static int SizeOf(List<int> value) {
      // The 4 bytes are the Int32 count that Encode writes. Each element then adds
      // IntMarshaller.SizeOf of that value.
      int size = 4; /* for the count of number of integer in the list */
      foreach (int i in value) {
        size += IntMarshaller.SizeOf(i);
      }
      return size;
    }

    #endregion

    #region public static void Encode(BinaryWriter toSend, List<int> integerList)

    /// <summary>
    /// Writes the object to the given output stream.
    /// </summary>
    /// <param name="toSend">The stream to write bytes to.</param>
    /// <param name="integerList">The object to write to the stream.</param>
    public static void Encode(BinaryWriter toSend, List<int> integerList, ConnectionHandler ch, IInterfaceBrokers brokers) {
      // The count and the ints written come from one copy of the list.
      var listToSend = new List<int>(integerList);
      int countIntegerList = listToSend.Count;
      // The count is written first, because Decode reads it to know how many ints follow.
      toSend.Write(countIntegerList);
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
      // A negative count throws, and zero returns an empty list.
      int size = data.ReadInt32();
      if (size < 0) {
        throw new InvalidDataException("Negative list count: " + size);
      }
      List<int> items = new List<int>();
      for (int i = 0; i < size; i++) {
        items.Add(IntMarshaller.Decode(data, ch));
      }
      return items;
    }

    #endregion

  }

}
