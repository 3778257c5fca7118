using System.Collections.Generic;
using System.IO;
using System.Linq;
using Ixvera.Proglibs.Ipc2;

namespace Ixvera.IFace.Aai {
  /// <summary>
  /// Marshalling for list of string
  /// </summary>
  public static class StringListMarshaller {
    
    #region public static int SizeOf(List<string> value)

    /// <summary>
    /// Calculates size of a value in bytes when encoded.
    /// </summary>
    /// <param name="value">The value</param>
    /// <returns>The number of bytes</returns>
    public static int SizeOf(List<string> value) {
      // The 4 bytes hold the Int32 count. With two strings the total is 4 plus
      // StringMarshaller.SizeOf of each.
      int size = 4; /* for the count of number of strings in the list */
      foreach (string s in value) {
        size += StringMarshaller.SizeOf(s);
      }
      return size;
    }

    #endregion

    #region public static void Encode(BinaryWriter toSend, List<string> stringList)

    /// <summary>
    /// Writes the object to the given output stream.
    /// </summary>
    /// <param name="toSend">The stream to write bytes to.</param>
    /// <param name="stringList">The object to write to the stream.</param>
    public static void Encode(BinaryWriter toSend, List<string> stringList, ConnectionHandler ch, IInterfaceBrokers brokers) {
      // The copy is taken so that the count and the items written after it come from one fixed
      // list.
      var listToSend = new List<string>(stringList);
      int countStringList = listToSend.Count;
      // Decode reads this count first, so it has to come before the strings.
      toSend.Write(countStringList);
      foreach (string s in listToSend) {
        StringMarshaller.Encode(toSend, s, ch);
      }
    }

    #endregion

    #region public static List<string> Decode(BinaryReader data, ConnectionHandler ch)

    /// <summary>
    /// Decodes an List<string> from a BinaryReader.
    /// </summary>
    /// <returns>The decoded object.</returns>
    public static List<string> Decode(BinaryReader data, ConnectionHandler ch, IInterfaceBrokers brokers) {
      // A negative count throws, and zero gives an empty list. After that, exactly this many
      // strings are read.
      int size = data.ReadInt32();
      if (size < 0) {
        throw new InvalidDataException("Negative list count: " + size);
      }
      List<string> items = new List<string>();
      for (int i = 0; i < size; i++) {
        items.Add(StringMarshaller.Decode(data, ch));
      }
      return items;
    }

    #endregion

  }

}
