using System.Collections.Generic;
using System.IO;
using System.Linq;
using Ixvera.Proglibs.Ipc2;

namespace Ixvera.IFace.Aai {
  /// <summary>
  /// Marshalling for list of EmailRecipient
  /// </summary>
  public static class EmailRecipientListMarshaller {
    
    #region public static int SizeOf(List<EmailRecipient> value)

    /// <summary>
    /// Calculates size of a value in bytes when encoded.
    /// </summary>
    /// <param name="value">The value</param>
    /// <returns>The number of bytes</returns>
    public static int SizeOf(List<EmailRecipient> value) {
      // The size is the 4-byte count prefix plus what EmailRecipientMarshaller.SizeOf gives for
      // each recipient, so an empty list is 4 bytes.
      int size = 4; /* for the count of number of EmailRecipient in the list */
      foreach (EmailRecipient er in value) {
        size += EmailRecipientMarshaller.SizeOf(er);
      }
      return size;
    }

    #endregion

    #region public static void Encode(BinaryWriter toSend, List<EmailRecipient> emailRecipientList)

    /// <summary>
    /// Writes the object to the given output stream.
    /// </summary>
    /// <param name="toSend">The stream to write bytes to.</param>
    /// <param name="emailRecipientList">The object to write to the stream.</param>
    public static void Encode(BinaryWriter toSend, List<EmailRecipient> emailRecipientList, ConnectionHandler ch, IInterfaceBrokers brokers) {
      // The count is taken from a copy, so it always matches the number of recipients written
      // after it.
      var listToSend = new List<EmailRecipient>(emailRecipientList);
      int countEmailRecipientList = listToSend.Count;
      // The prefix has to come before the elements, because Decode reads it to bound its loop.
      toSend.Write(countEmailRecipientList);
      foreach (EmailRecipient er in listToSend) {
        EmailRecipientMarshaller.Encode(toSend, er, ch, brokers);
      }
    }

    #endregion

    #region public static List<EmailRecipient> Decode(BinaryReader data, ConnectionHandler ch)

    /// <summary>
    /// Decodes an List<EmailRecipient> from a BinaryReader.
    /// </summary>
    /// <returns>The decoded object.</returns>
    public static List<EmailRecipient> Decode(BinaryReader data, ConnectionHandler ch, IInterfaceBrokers brokers) {
      // A negative count is refused with InvalidDataException. A count of zero reads no
      // recipients.
      int size = data.ReadInt32();
      if (size < 0) {
        throw new InvalidDataException("Negative list count: " + size);
      }
      List<EmailRecipient> items = new List<EmailRecipient>();
      for (int i = 0; i < size; i++) {
        items.Add(EmailRecipientMarshaller.Decode(data, ch, brokers));
      }
      return items;
    }

    #endregion

  }

}
