using System.Collections.Generic;
using System.IO;
using System.Linq;
using Ixvera.Proglibs.Ipc2;

namespace Ixvera.IFace.Aai {
  /// <summary>
  /// Marshalling for list of PasswordComplexityError
  /// </summary>
  public static class PasswordComplexityErrorsMarshaller {
    
    #region public static int SizeOf(List<PasswordComplexityError> value)

    /// <summary>
    /// Calculates size of a value in bytes when encoded.
    /// </summary>
    /// <param name="value">The value</param>
    /// <returns>The number of bytes</returns>
    public static int SizeOf(List<PasswordComplexityError> value) {
      // The size is the 4-byte Int32 count plus what PasswordComplexityErrorMarshaller.SizeOf
      // gives for each error. For example, no errors comes to exactly 4 bytes.
      int size = 4; /* for the count of number of PasswordComplexityError in the list */
      foreach (PasswordComplexityError pce in value) {
        size += PasswordComplexityErrorMarshaller.SizeOf(pce);
      }
      return size;
    }

    #endregion

    #region public static void Encode(BinaryWriter toSend, List<PasswordComplexityError> passwordComplexityErrors)

    /// <summary>
    /// Writes the object to the given output stream.
    /// </summary>
    /// <param name="toSend">The stream to write bytes to.</param>
    /// <param name="passwordComplexityErrors">The object to write to the stream.</param>
    public static void Encode(BinaryWriter toSend, List<PasswordComplexityError> passwordComplexityErrors, ConnectionHandler ch, IInterfaceBrokers brokers) {
      // A copy is encoded so that the count written matches the errors written after it.
      var listToSend = new List<PasswordComplexityError>(passwordComplexityErrors);
      int countPasswordComplexityErrors = listToSend.Count;
      // Decode relies on this count being first to know how many errors to read.
      toSend.Write(countPasswordComplexityErrors);
      foreach (PasswordComplexityError pce in listToSend) {
        PasswordComplexityErrorMarshaller.Encode(toSend, pce, ch);
      }
    }

    #endregion

    #region public static List<PasswordComplexityError> Decode(BinaryReader data, ConnectionHandler ch)

    /// <summary>
    /// Decodes an List<PasswordComplexityError> from a BinaryReader.
    /// </summary>
    /// <returns>The decoded object.</returns>
    public static List<PasswordComplexityError> Decode(BinaryReader data, ConnectionHandler ch, IInterfaceBrokers brokers) {
      // A negative count is rejected. Zero means no complexity errors were sent, and the result is
      // an empty list.
      int size = data.ReadInt32();
      if (size < 0) {
        throw new InvalidDataException("Negative list count: " + size);
      }
      List<PasswordComplexityError> items = new List<PasswordComplexityError>();
      for (int i = 0; i < size; i++) {
        items.Add(PasswordComplexityErrorMarshaller.Decode(data, ch));
      }
      return items;
    }

    #endregion

  }

}
