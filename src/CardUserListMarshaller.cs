using System.Collections.Generic;
using System.IO;
using System.Linq;
using Ixvera.Proglibs.Ipc2;

namespace Ixvera.IFace.Aai {
  /// <summary>
  /// Marshalling for list of CardUser
  /// </summary>
  public static class CardUserListMarshaller {
    
    #region public static int SizeOf(List<CardUser> value)

    /// <summary>
    /// Calculates size of a value in bytes when encoded.
    /// </summary>
    /// <param name="value">The value</param>
    /// <returns>The number of bytes</returns>
    public static int SizeOf(List<CardUser> value) {
      // The size is the 4-byte count prefix plus CardUserMarshaller.SizeOf for each user. An empty
      // list is 4 bytes.
      int size = 4; /* for the count of number of CardUser in the list */
      foreach (CardUser c in value) {
        size += CardUserMarshaller.SizeOf(c);
      }
      return size;
    }

    #endregion

    #region public static void Encode(BinaryWriter toSend, List<CardUser> cardUserList)

    /// <summary>
    /// Writes the object to the given output stream.
    /// </summary>
    /// <param name="toSend">The stream to write bytes to.</param>
    /// <param name="cardUserList">The object to write to the stream.</param>
    public static void Encode(BinaryWriter toSend, List<CardUser> cardUserList, ConnectionHandler ch, IInterfaceBrokers brokers) {
      // Copying first keeps the written count equal to the number of card users that follow it.
      var listToSend = new List<CardUser>(cardUserList);
      int countCardUserList = listToSend.Count;
      // The count must come before the users, because Decode reads it first.
      toSend.Write(countCardUserList);
      foreach (CardUser c in listToSend) {
        CardUserMarshaller.Encode(toSend, c, ch, brokers);
      }
    }

    #endregion

    #region public static List<CardUser> Decode(BinaryReader data, ConnectionHandler ch)

    /// <summary>
    /// Decodes an List<CardUser> from a BinaryReader.
    /// </summary>
    /// <returns>The decoded object.</returns>
    public static List<CardUser> Decode(BinaryReader data, ConnectionHandler ch, IInterfaceBrokers brokers) {
      // A negative count is rejected. After the check, exactly this many card users are decoded.
      int size = data.ReadInt32();
      if (size < 0) {
        throw new InvalidDataException("Negative list count: " + size);
      }
      List<CardUser> items = new List<CardUser>();
      for (int i = 0; i < size; i++) {
        items.Add(CardUserMarshaller.Decode(data, ch, brokers));
      }
      return items;
    }

    #endregion

  }

}
