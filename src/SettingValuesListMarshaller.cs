using System.Collections.Generic;
using System.IO;
using System.Linq;
using Ixvera.Proglibs.Ipc2;

namespace Ixvera.IFace.Aai {
  /// <summary>
  /// Marshalling for list of List<string>
  /// </summary>
  public static class SettingValuesListMarshaller {
    
    #region public static int SizeOf(List<List<string>> value)

    /// <summary>
    /// Calculates size of a value in bytes when encoded.
    /// </summary>
    /// <param name="value">The value</param>
    /// <returns>The number of bytes</returns>
    public static int SizeOf(List<List<string>> value) {
      // Each inner list carries its own 4-byte count. For example, an outer list holding two empty
      // lists is 4 + 4 + 4 = 12 bytes.
      int size = 4; /* for the count of number of List<string> in the list */
      foreach (List<string> svl in value) {
        size += SettingValuesMarshaller.SizeOf(svl);
      }
      return size;
    }

    #endregion

    #region public static void Encode(BinaryWriter toSend, List<List<string>> settingValuesList)

    /// <summary>
    /// Writes the object to the given output stream.
    /// </summary>
    /// <param name="toSend">The stream to write bytes to.</param>
    /// <param name="settingValuesList">The object to write to the stream.</param>
    public static void Encode(BinaryWriter toSend, List<List<string>> settingValuesList, ConnectionHandler ch, IInterfaceBrokers brokers) {
      // Only the outer list is copied. The inner lists are passed as they are to
      // SettingValuesMarshaller.
      var listToSend = new List<List<string>>(settingValuesList);
      int countSettingValuesList = listToSend.Count;
      // The outer count is written first, and each inner list then writes its own count followed
      // by its strings.
      toSend.Write(countSettingValuesList);
      foreach (List<string> svl in listToSend) {
        SettingValuesMarshaller.Encode(toSend, svl, ch, brokers);
      }
    }

    #endregion

    #region public static List<List<string>> Decode(BinaryReader data, ConnectionHandler ch)

    /// <summary>
    /// Decodes an List<List<string>> from a BinaryReader.
    /// </summary>
    /// <returns>The decoded object.</returns>
    public static List<List<string>> Decode(BinaryReader data, ConnectionHandler ch, IInterfaceBrokers brokers) {
      // A negative outer count throws. Each inner list goes through the same negative-count check
      // in SettingValuesMarshaller.Decode.
      int size = data.ReadInt32();
      if (size < 0) {
        throw new InvalidDataException("Negative list count: " + size);
      }
      List<List<string>> settingValuesList = new List<List<string>>();
      for (int i = 0; i < size; i++) {
        settingValuesList.Add(SettingValuesMarshaller.Decode(data, ch, brokers));
      }
      return settingValuesList;
    }

    #endregion

  }

}
