using System.Collections.Generic;
using System.IO;
using System.Linq;
using Ixvera.Proglibs.Ipc2;

namespace Ixvera.IFace.Aai {
  /// <summary>
  /// Marshalling for list of string
  /// </summary>
  public static class SettingValuesMarshaller {
    
    #region public static int SizeOf(List<string> value)

    /// <summary>
    /// Calculates size of a value in bytes when encoded.
    /// </summary>
    /// <param name="value">The value</param>
    /// <returns>The number of bytes</returns>
    public static int SizeOf(List<string> value) {
      // The 4 bytes are the count prefix. SettingValuesListMarshaller adds this size once for
      // every inner list.
      int size = 4; /* for the count of number of strings in the list */
      foreach (string s in value) {
        size += StringMarshaller.SizeOf(s);
      }
      return size;
    }

    #endregion

    #region public static void Encode(BinaryWriter toSend, List<string> settingValues)

    /// <summary>
    /// Writes the object to the given output stream.
    /// </summary>
    /// <param name="toSend">The stream to write bytes to.</param>
    /// <param name="settingValues">The object to write to the stream.</param>
    public static void Encode(BinaryWriter toSend, List<string> settingValues, ConnectionHandler ch, IInterfaceBrokers brokers) {
      // The copy fixes the count and the values that are written to the same snapshot.
      var listToSend = new List<string>(settingValues);
      int countSettingValues = listToSend.Count;
      // The count comes first so that Decode knows how many values to read.
      toSend.Write(countSettingValues);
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
      // A negative count is rejected here. An empty list round-trips as just the 4-byte count.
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
