using System.Collections.Generic;
using System.IO;
using System.Linq;
using Ixvera.Proglibs.Ipc2;

namespace Ixvera.IFace.Aai {
  /// <summary>
  /// Marshalling for list of string
  /// </summary>
  public static class SettingKeysMarshaller {
    
    #region public static int SizeOf(List<string> value)

    /// <summary>
    /// Calculates size of a value in bytes when encoded.
    /// </summary>
    /// <param name="value">The value</param>
    /// <returns>The number of bytes</returns>
    public static int SizeOf(List<string> value) {
      // The size is the 4 bytes for the Int32 count plus each key's StringMarshaller size, in the
      // same layout that Encode writes.
      int size = 4; /* for the count of number of strings in the list */
      foreach (string s in value) {
        size += StringMarshaller.SizeOf(s);
      }
      return size;
    }

    #endregion

    #region public static void Encode(BinaryWriter toSend, List<string> settingKeys)

    /// <summary>
    /// Writes the object to the given output stream.
    /// </summary>
    /// <param name="toSend">The stream to write bytes to.</param>
    /// <param name="settingKeys">The object to write to the stream.</param>
    public static void Encode(BinaryWriter toSend, List<string> settingKeys, ConnectionHandler ch, IInterfaceBrokers brokers) {
      // The copy makes sure the written count equals the number of keys that follow it.
      var listToSend = new List<string>(settingKeys);
      int countSettingKeys = listToSend.Count;
      // Decode reads this count first, so it must come before the keys.
      toSend.Write(countSettingKeys);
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
      // A negative count throws InvalidDataException, and zero gives an empty list of keys.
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
