/*
 * Converts a Group to and from a binary stream and computes the size of that encoding. The field
 * order is: id, name, custom name, description, fully qualified domain name, distinguished name,
 * then the privilege list. The id and three of the names are preceded by a one-byte presence flag,
 * while the name, description and privileges are always written. Decode has to consume the fields
 * in exactly this order.
 */
namespace Ixvera.IFace.Aai {
  using Ixvera.Proglibs.Ipc2;
  using System.IO;

  public static class GroupMarshaller { 
    // Size Function
    public static int SizeOf(Group value) { 
      // For a group with no id, no custom name, no domain name and no distinguished name, the size
      // is 4 flag bytes plus the sizes of Name, Description and the privilege list.
      return 0 + (1 + ((!value.Id.HasValue) ? 0 : IntMarshaller.SizeOf(value.Id.Value))) + GroupNameMarshaller.SizeOf(value.Name) + (1 + ((value.CustomName == null) ? 0 : StringMarshaller.SizeOf(value.CustomName))) + StringMarshaller.SizeOf(value.Description) + (1 + ((value.FullyQualifiedDomainName == null) ? 0 : StringMarshaller.SizeOf(value.FullyQualifiedDomainName))) + (1 + ((value.DistinguishedName == null) ? 0 : StringMarshaller.SizeOf(value.DistinguishedName))) + Userlogin.PrivilegeListMarshaller.SizeOf(value.Privileges);
    }

    // Assignment Function
    public static void Encode(BinaryWriter toSend,  Group item, ConnectionHandler ch, IInterfaceBrokers brokers) { 
      System.Nullable<int> __tempid= item.Id;
      // This flag comes first in the stream; Decode reads it before it reads anything else.
      toSend.Write(__tempid.HasValue);
      if(__tempid.HasValue) {
        IntMarshaller.Encode(toSend, __tempid.Value, ch);
      }
      GroupNameMarshaller.Encode(toSend, item.Name, ch);
      string __tempcustom_name= item.CustomName;
      toSend.Write(__tempcustom_name != null);
      if(__tempcustom_name != null) {
        StringMarshaller.Encode(toSend, __tempcustom_name, ch);
      }
      // Description has no presence flag, and Decode reads it unconditionally, so the two sides
      // must stay matched.
      StringMarshaller.Encode(toSend, item.Description, ch);
      string __tempfully_qualified_domain_name= item.FullyQualifiedDomainName;
      toSend.Write(__tempfully_qualified_domain_name != null);
      if(__tempfully_qualified_domain_name != null) {
        StringMarshaller.Encode(toSend, __tempfully_qualified_domain_name, ch);
      }
      string __tempdistinguished_name= item.DistinguishedName;
      toSend.Write(__tempdistinguished_name != null);
      if(__tempdistinguished_name != null) {
        StringMarshaller.Encode(toSend, __tempdistinguished_name, ch);
      }
      System.Collections.Generic.List<Userlogin.Privilege> __tempprivileges= item.Privileges;
      // The privilege list is required, so it is checked for null before the list marshaller is
      // called.
      Ixvera.Proglibs.Dus.Dus.Assert(__tempprivileges != null, "Marshalling error: Non-optional element \'item.Privileges\' in struct \'Group\' is null!", "DUS", "C:\\agent01\\_work\\5\\b\\Release_x64\\interfaces\\InterMediates\\aai.ifcodegen\\generated\\cs2\\aai\\csharp2\\src\\GroupMarshaller.cs", 64, "Encode");
      Userlogin.PrivilegeListMarshaller.Encode(toSend, __tempprivileges, ch, brokers);
    } 

    // Dissasembly Function
    public static Group Decode(BinaryReader data, ConnectionHandler ch, IInterfaceBrokers brokers) { 
      Group __res = new Group();
      // Each ReadBoolean here reads the flag that Encode wrote in the same position. If any flag
      // is skipped or read out of order, every later field is read from the wrong bytes.
      if(data.ReadBoolean()) {
        __res.Id = IntMarshaller.Decode(data, ch);
      }
      __res.Name = GroupNameMarshaller.Decode(data, ch);
      if(data.ReadBoolean()) {
        __res.CustomName = StringMarshaller.Decode(data, ch);
      }
      __res.Description = StringMarshaller.Decode(data, ch);
      if(data.ReadBoolean()) {
        __res.FullyQualifiedDomainName = StringMarshaller.Decode(data, ch);
      }
      if(data.ReadBoolean()) {
        __res.DistinguishedName = StringMarshaller.Decode(data, ch);
      }
      // The decoded list always replaces the initial empty list.
      __res.Privileges = Userlogin.PrivilegeListMarshaller.Decode(data, ch, brokers);
      return __res;
    } 
  }
}
