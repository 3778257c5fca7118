using System.Collections.Generic;
using System.IO;
using System.Linq;
using Ixvera.Proglibs.Ipc2;

namespace Ixvera.IFace.Aai {
  /// <summary>
  /// Marshalling for list of LocalUser
  /// </summary>
  public static class LocalUserListMarshaller {
    
    #region public static int SizeOf(List<LocalUser> value)

    /// <summary>
    /// Calculates size of a value in bytes when encoded.
    /// </summary>
    /// <param name="value">The value</param>
    /// <returns>The number of bytes</returns>
    public static int SizeOf(List<LocalUser> value) {
      // The size is the 4-byte count prefix plus each local user's encoded size. An empty list is
      // 4 bytes.
      int size = 4; /* for the count of number of LocalUser in the list */
      foreach (LocalUser l in value) {
        size += LocalUserMarshaller.SizeOf(l);
      }
      return size;
    }

    #endregion

    #region public static void Encode(BinaryWriter toSend, List<LocalUser> localUserList)

    /// <summary>
    /// Writes the object to the given output stream.
    /// </summary>
    /// <param name="toSend">The stream to write bytes to.</param>
    /// <param name="localUserList">The object to write to the stream.</param>
    public static void Encode(BinaryWriter toSend, List<LocalUser> localUserList, ConnectionHandler ch, IInterfaceBrokers brokers) {
      // The count and the encoded users come from the same copied list.
      var listToSend = new List<LocalUser>(localUserList);
      int countLocalUserList = listToSend.Count;
      // The count prefix is written first so that Decode can bound its read loop.
      toSend.Write(countLocalUserList);
      foreach (LocalUser l in listToSend) {
        LocalUserMarshaller.Encode(toSend, l, ch, brokers);
      }
    }

    #endregion

    #region public static List<LocalUser> Decode(BinaryReader data, ConnectionHandler ch)

    /// <summary>
    /// Decodes an List<LocalUser> from a BinaryReader.
    /// </summary>
    /// <returns>The decoded object.</returns>
    public static List<LocalUser> Decode(BinaryReader data, ConnectionHandler ch, IInterfaceBrokers brokers) {
      // A negative count throws InvalidDataException, and zero returns an empty list.
      int size = data.ReadInt32();
      if (size < 0) {
        throw new InvalidDataException("Negative list count: " + size);
      }
      List<LocalUser> items = new List<LocalUser>();
      for (int i = 0; i < size; i++) {
        items.Add(LocalUserMarshaller.Decode(data, ch, brokers));
      }
      return items;
    }

    #endregion

  }

}
