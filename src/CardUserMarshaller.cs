/*
 * Converts a CardUser to and from a binary stream, and computes how many bytes that encoding
 * takes. The user principal name and full name are always written. The certificate hash, begin
 * date, expiration date and formatted uid are each written as a presence flag followed by the
 * value, and the value is written only when it is not null. Decode reads the fields back in
 * exactly the order Encode writes them, so the two methods and SizeOf must change together.
 */
namespace Ixvera.IFace.Aai {
  using Ixvera.Proglibs.Ipc2;
  using System.IO;

  public static class CardUserMarshaller { 
    // Size Function
    public static int SizeOf(CardUser value) { 
      // Each optional field costs one flag byte, plus its payload when present. For example, if
      // all four optional fields are null, the total is the two required string sizes plus 4
      // bytes.
      return 0 + StringMarshaller.SizeOf(value.UserPrincipalName) + StringMarshaller.SizeOf(value.FullName) + (1 + ((value.CertificateHash == null) ? 0 : StringMarshaller.SizeOf(value.CertificateHash))) + (1 + ((value.BeginDate == (Datetime.DateTime) null) ? 0 : Datetime.DateTimeMarshaller.SizeOf(value.BeginDate))) + (1 + ((value.ExpirationDate == (Datetime.DateTime) null) ? 0 : Datetime.DateTimeMarshaller.SizeOf(value.ExpirationDate))) + (1 + ((value.FormattedUid == null) ? 0 : StringMarshaller.SizeOf(value.FormattedUid)));
    }

    // Assignment Function
    public static void Encode(BinaryWriter toSend,  CardUser item, ConnectionHandler ch, IInterfaceBrokers brokers) { 
      StringMarshaller.Encode(toSend, item.UserPrincipalName, ch);
      StringMarshaller.Encode(toSend, item.FullName, ch);
      string __tempcertificate_hash= item.CertificateHash;
      // BinaryWriter.Write(bool) writes one byte, which is the "1 +" that SizeOf counts; Decode
      // reads this flag with ReadBoolean before it decides whether to read the hash.
      toSend.Write(__tempcertificate_hash != null);
      if(__tempcertificate_hash != null) {
        StringMarshaller.Encode(toSend, __tempcertificate_hash, ch);
      }
      Datetime.DateTime __tempbegin_date= item.BeginDate;
      toSend.Write(__tempbegin_date != (Datetime.DateTime) null);
      if(__tempbegin_date != (Datetime.DateTime) null) {
        Datetime.DateTimeMarshaller.Encode(toSend, __tempbegin_date, ch,brokers);
      }
      Datetime.DateTime __tempexpiration_date= item.ExpirationDate;
      toSend.Write(__tempexpiration_date != (Datetime.DateTime) null);
      if(__tempexpiration_date != (Datetime.DateTime) null) {
        Datetime.DateTimeMarshaller.Encode(toSend, __tempexpiration_date, ch,brokers);
      }
      string __tempformatted_uid= item.FormattedUid;
      toSend.Write(__tempformatted_uid != null);
      if(__tempformatted_uid != null) {
        StringMarshaller.Encode(toSend, __tempformatted_uid, ch);
      }
    } 

    // Dissasembly Function
    public static CardUser Decode(BinaryReader data, ConnectionHandler ch, IInterfaceBrokers brokers) { 
      CardUser __res = new CardUser();
      __res.UserPrincipalName = StringMarshaller.Decode(data, ch);
      __res.FullName = StringMarshaller.Decode(data, ch);
      // A false flag means nothing follows for this field, so the property keeps whatever value
      // the new CardUser was created with.
      if(data.ReadBoolean()) {
        __res.CertificateHash = StringMarshaller.Decode(data, ch);
      }
      if(data.ReadBoolean()) {
        __res.BeginDate = Datetime.DateTimeMarshaller.Decode(data, ch,brokers);
      }
      if(data.ReadBoolean()) {
        __res.ExpirationDate = Datetime.DateTimeMarshaller.Decode(data, ch,brokers);
      }
      if(data.ReadBoolean()) {
        __res.FormattedUid = StringMarshaller.Decode(data, ch);
      }
      return __res;
    } 
  }
}
