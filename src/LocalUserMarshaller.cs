/*
 * Converts a LocalUser to and from a binary stream and computes the size of that encoding. The
 * order is: id, user name, custom name, password, full name, description, email, the three
 * settings, then the SAM id. The id, custom name and SAM id each carry a one-byte presence flag.
 * The other fields are always written, and Decode reads everything back in the same sequence.
 */
namespace Ixvera.IFace.Aai {
  using Ixvera.Proglibs.Ipc2;
  using System.IO;

  public static class LocalUserMarshaller { 
    // Size Function
    public static int SizeOf(LocalUser value) { 
      // A user with no id, no custom name and no SAM id costs 3 flag bytes. On top of that come
      // the name, the four required strings and the three Boolean settings.
      return 0 + (1 + ((!value.Id.HasValue) ? 0 : IntMarshaller.SizeOf(value.Id.Value))) + Userlogin.UserNameMarshaller.SizeOf(value.Name) + (1 + ((value.CustomName == null) ? 0 : StringMarshaller.SizeOf(value.CustomName))) + StringMarshaller.SizeOf(value.Password) + StringMarshaller.SizeOf(value.FullName) + StringMarshaller.SizeOf(value.Description) + StringMarshaller.SizeOf(value.EmailAddress) + BoolMarshaller.SizeOf(value.Enabled) + BoolMarshaller.SizeOf(value.UseOtp) + BoolMarshaller.SizeOf(value.NetworkEnabled) + (1 + ((value.SamId == null) ? 0 : StringMarshaller.SizeOf(value.SamId)));
    }

    // Assignment Function
    public static void Encode(BinaryWriter toSend,  LocalUser item, ConnectionHandler ch, IInterfaceBrokers brokers) { 
      System.Nullable<int> __tempid= item.Id;
      // This flag is written before the optional id, and Decode reads it first of all.
      toSend.Write(__tempid.HasValue);
      if(__tempid.HasValue) {
        IntMarshaller.Encode(toSend, __tempid.Value, ch);
      }
      Userlogin.UserNameMarshaller.Encode(toSend, item.Name, ch);
      string __tempcustom_name= item.CustomName;
      toSend.Write(__tempcustom_name != null);
      if(__tempcustom_name != null) {
        StringMarshaller.Encode(toSend, __tempcustom_name, ch);
      }
      // These four strings have no presence flag, so Decode reads them unconditionally and in this
      // same order.
      StringMarshaller.Encode(toSend, item.Password, ch);
      StringMarshaller.Encode(toSend, item.FullName, ch);
      StringMarshaller.Encode(toSend, item.Description, ch);
      StringMarshaller.Encode(toSend, item.EmailAddress, ch);
      // The settings go through BoolMarshaller as plain values, not as presence flags.
      BoolMarshaller.Encode(toSend, item.Enabled, ch);
      BoolMarshaller.Encode(toSend, item.UseOtp, ch);
      BoolMarshaller.Encode(toSend, item.NetworkEnabled, ch);
      string __tempsam_id= item.SamId;
      toSend.Write(__tempsam_id != null);
      if(__tempsam_id != null) {
        StringMarshaller.Encode(toSend, __tempsam_id, ch);
      }
    } 

    // Dissasembly Function
    public static LocalUser Decode(BinaryReader data, ConnectionHandler ch, IInterfaceBrokers brokers) { 
      LocalUser __res = new LocalUser();
      if(data.ReadBoolean()) {
        __res.Id = IntMarshaller.Decode(data, ch);
      }
      __res.Name = Userlogin.UserNameMarshaller.Decode(data, ch);
      if(data.ReadBoolean()) {
        __res.CustomName = StringMarshaller.Decode(data, ch);
      }
      __res.Password = StringMarshaller.Decode(data, ch);
      __res.FullName = StringMarshaller.Decode(data, ch);
      __res.Description = StringMarshaller.Decode(data, ch);
      __res.EmailAddress = StringMarshaller.Decode(data, ch);
      __res.Enabled = BoolMarshaller.Decode(data, ch);
      __res.UseOtp = BoolMarshaller.Decode(data, ch);
      __res.NetworkEnabled = BoolMarshaller.Decode(data, ch);
      // The final flag tells Decode whether a SAM id follows. If it is false, SamId stays null.
      if(data.ReadBoolean()) {
        __res.SamId = StringMarshaller.Decode(data, ch);
      }
      return __res;
    } 
  }
}
