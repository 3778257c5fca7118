using System.Collections.Generic;
using System.IO;
using System.Linq;
using Ixvera.Proglibs.Ipc2;

namespace Ixvera.IFace.Aai {
  /// <summary>
  /// Marshalling for list of TestNfcCardResult
  /// </summary>
  public static class TestNfcCardResultListMarshaller {
    
    #region public static int SizeOf(List<TestNfcCardResult> value)

    /// <summary>
    /// Calculates size of a value in bytes when encoded.
    /// </summary>
    /// <param name="value">The value</param>
    /// <returns>The number of bytes</returns>
    public static int SizeOf(List<TestNfcCardResult> value) {
      // The size is the 4-byte count plus each result's encoded size. For example, an empty list
      // is 4 bytes.
      int size = 4; /* for the count of number of TestNfcCardResult in the list */
      foreach (TestNfcCardResult t in value) {
        size += TestNfcCardResultMarshaller.SizeOf(t);
      }
      return size;
    }

    #endregion

    #region public static void Encode(BinaryWriter toSend, List<TestNfcCardResult> testNfcCardResultList)

    /// <summary>
    /// Writes the object to the given output stream.
    /// </summary>
    /// <param name="toSend">The stream to write bytes to.</param>
    /// <param name="testNfcCardResultList">The object to write to the stream.</param>
    public static void Encode(BinaryWriter toSend, List<TestNfcCardResult> testNfcCardResultList, ConnectionHandler ch, IInterfaceBrokers brokers) {
      // Writing from a copy ties the count and the encoded results to one snapshot.
      var listToSend = new List<TestNfcCardResult>(testNfcCardResultList);
      int countTestNfcCardResultList = listToSend.Count;
      // The count is written ahead of the results, in the order Decode expects.
      toSend.Write(countTestNfcCardResultList);
      foreach (TestNfcCardResult t in listToSend) {
        TestNfcCardResultMarshaller.Encode(toSend, t, ch, brokers);
      }
    }

    #endregion

    #region public static List<TestNfcCardResult> Decode(BinaryReader data, ConnectionHandler ch)

    /// <summary>
    /// Decodes an List<TestNfcCardResult> from a BinaryReader.
    /// </summary>
    /// <returns>The decoded object.</returns>
    public static List<TestNfcCardResult> Decode(BinaryReader data, ConnectionHandler ch, IInterfaceBrokers brokers) {
      // A negative count throws InvalidDataException. A count of zero reads no results.
      int size = data.ReadInt32();
      if (size < 0) {
        throw new InvalidDataException("Negative list count: " + size);
      }
      List<TestNfcCardResult> items = new List<TestNfcCardResult>();
      for (int i = 0; i < size; i++) {
        items.Add(TestNfcCardResultMarshaller.Decode(data, ch, brokers));
      }
      return items;
    }

    #endregion

  }

}
