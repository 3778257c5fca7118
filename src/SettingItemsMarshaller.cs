using System.Collections.Generic;
using System.IO;
using System.Linq;
using Ixvera.Proglibs.Ipc2;

namespace Ixvera.IFace.Aai {
  /// <summary>
  /// Marshalling for list of SettingItem
  /// </summary>
  public static class SettingItemsMarshaller {
    
    #region public static int SizeOf(List<SettingItem> value)

    /// <summary>
    /// Calculates size of a value in bytes when encoded.
    /// </summary>
    /// <param name="value">The value</param>
    /// <returns>The number of bytes</returns>
    public static int SizeOf(List<SettingItem> value) {
      // The size is the 4-byte count plus each item's encoded size. An empty list comes to 4.
      int size = 4; /* for the count of number of SettingItem in the list */
      foreach (SettingItem si in value) {
        size += SettingItemMarshaller.SizeOf(si);
      }
      return size;
    }

    #endregion

    #region public static void Encode(BinaryWriter toSend, List<SettingItem> settingItems)

    /// <summary>
    /// Writes the object to the given output stream.
    /// </summary>
    /// <param name="toSend">The stream to write bytes to.</param>
    /// <param name="settingItems">The object to write to the stream.</param>
    public static void Encode(BinaryWriter toSend, List<SettingItem> settingItems, ConnectionHandler ch, IInterfaceBrokers brokers) {
      // Writing from a copy keeps the count and the encoded items consistent with each other.
      var listToSend = new List<SettingItem>(settingItems);
      int countSettingItems = listToSend.Count;
      // The count prefix is written before the items, in the order Decode reads them back.
      toSend.Write(countSettingItems);
      foreach (SettingItem r in listToSend) {
        SettingItemMarshaller.Encode(toSend, r, ch, brokers);
      }
    }

    #endregion

    #region public static List<SettingItem> Decode(BinaryReader data, ConnectionHandler ch)

    /// <summary>
    /// Decodes an List<SettingItem> from a BinaryReader.
    /// </summary>
    /// <returns>The decoded object.</returns>
    public static List<SettingItem> Decode(BinaryReader data, ConnectionHandler ch, IInterfaceBrokers brokers) {
      // A negative count throws, a zero count returns an empty list, and otherwise this many items
      // are decoded in a row.
      int size = data.ReadInt32();
      if (size < 0) {
        throw new InvalidDataException("Negative list count: " + size);
      }
      List<SettingItem> items = new List<SettingItem>();
      for (int i = 0; i < size; i++) {
        items.Add(SettingItemMarshaller.Decode(data, ch, brokers));
      }
      return items;
    }

    #endregion

  }

}
