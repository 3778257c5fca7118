using System.Collections.Generic;
using System.IO;
using System.Linq;
using Ixvera.Proglibs.Ipc2;

namespace Ixvera.IFace.Aai {
  /// <summary>
  /// Marshalling for list of UserMessage
  /// </summary>
  public static class UserMessageListMarshaller {
    
    #region public static int SizeOf(List<UserMessage> value)

    /// <summary>
    /// Calculates size of a value in bytes when encoded.
    /// </summary>
    /// <param name="value">The value</param>
    /// <returns>The number of bytes</returns>
    public static int SizeOf(List<UserMessage> value) {
      // The size is the 4-byte count plus each message's encoded size. An empty list is 4 bytes.
      int size = 4; /* for the count of number of UserMessage in the list */
      foreach (UserMessage u in value) {
        size += UserMessageMarshaller.SizeOf(u);
      }
      return size;
    }

    #endregion

    #region public static void Encode(BinaryWriter toSend, List<UserMessage> userMessageList)

    /// <summary>
    /// Writes the object to the given output stream.
    /// </summary>
    /// <param name="toSend">The stream to write bytes to.</param>
    /// <param name="userMessageList">The object to write to the stream.</param>
    public static void Encode(BinaryWriter toSend, List<UserMessage> userMessageList, ConnectionHandler ch, IInterfaceBrokers brokers) {
      // The count and the messages are taken from one copy, so they always agree.
      var listToSend = new List<UserMessage>(userMessageList);
      int countUserMessageList = listToSend.Count;
      // The count prefix comes first, because Decode reads it to know how many messages follow.
      toSend.Write(countUserMessageList);
      foreach (UserMessage r in listToSend) {
        UserMessageMarshaller.Encode(toSend, r, ch);
      }
    }

    #endregion

    #region public static List<UserMessage> Decode(BinaryReader data, ConnectionHandler ch)

    /// <summary>
    /// Decodes an List<UserMessage> from a BinaryReader.
    /// </summary>
    /// <returns>The decoded object.</returns>
    public static List<UserMessage> Decode(BinaryReader data, ConnectionHandler ch, IInterfaceBrokers brokers) {
      // A negative count throws InvalidDataException, and zero returns an empty list.
      int size = data.ReadInt32();
      if (size < 0) {
        throw new InvalidDataException("Negative list count: " + size);
      }
      List<UserMessage> items = new List<UserMessage>();
      for (int i = 0; i < size; i++) {
        items.Add(UserMessageMarshaller.Decode(data, ch));
      }
      return items;
    }

    #endregion

  }

}
