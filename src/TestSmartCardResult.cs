/*
 * Carries a result record with one required flag, PinValid, and eight optional values where null
 * means absent. The optionals include a failure reason, a privilege source, a local group id and
 * several domain lookup values. The copy constructor, the equality operators, Equals, GetHashCode
 * and ToString all walk the nine fields in one fixed order. TestSmartCardResultMarshaller writes
 * that same order to a stream, with PinValid first through BoolMarshaller and each optional behind
 * a one-byte presence flag. Decode must consume the bytes in the same sequence.
 */
using System.Text;

namespace Ixvera.IFace.Aai
{
  public class TestSmartCardResult
  {
    /// <summary>
    /// Required: a new instance starts false, the default for bool, and this field is never skipped
    /// in hashing, equality, printing or encoding.
    /// </summary>
    public bool PinValid
    {
      get;
      set;
    }


    public bool HasPinFailReason
    {
      get
      {
        return PinFailReason != null;
      }
    }


    /// <summary>
    /// Null means no reason was supplied, and nothing in this class ties its presence to PinValid
    /// being false.
    /// </summary>
    public AuthenticationFailureReason? PinFailReason
    {
      get;
      set;
    }


    public bool HasPrivilegeSource
    {
      get
      {
        return PrivilegeSource != null;
      }
    }


    /// <summary>
    /// The property has the same name as its type. C# resolves uses such as PrivilegeSource != null
    /// to the property, while in declarations such as PrivilegeSource? valueItem2 in Encode the
    /// name means the type.
    /// </summary>
    public PrivilegeSource? PrivilegeSource
    {
      get;
      set;
    }


    public bool HasLocalGroupId
    {
      get
      {
        return LocalGroupId != null;
      }
    }


    public int? LocalGroupId
    {
      get;
      set;
    }


    public bool HasRetrievedDisplayName
    {
      get
      {
        return RetrievedDisplayName != null;
      }
    }


    public string RetrievedDisplayName
    {
      get;
      set;
    }


    public bool HasDomainAuthenticationResult
    {
      get
      {
        return DomainAuthenticationResult != null;
      }
    }


    /// <summary>
    /// Optional here, unlike the required DomainAuthenticationResult of TestNfcCardResult, so it is
    /// hashed and encoded only when it is set.
    /// </summary>
    public DomainOperationResult? DomainAuthenticationResult
    {
      get;
      set;
    }


    public bool HasDomainName
    {
      get
      {
        return DomainName != null;
      }
    }


    /// <summary>
    /// Also optional and starts null, whereas TestNfcCardResult's DomainName is required and starts
    /// empty.
    /// </summary>
    public string DomainName
    {
      get;
      set;
    }


    public bool HasRetrievedNofGroupsUserIsMemberOf
    {
      get
      {
        return RetrievedNofGroupsUserIsMemberOf != null;
      }
    }


    public int? RetrievedNofGroupsUserIsMemberOf
    {
      get;
      set;
    }


    public bool HasFirstGroupUserIsMemberOf
    {
      get
      {
        return FirstGroupUserIsMemberOf != null;
      }
    }


    public string FirstGroupUserIsMemberOf
    {
      get;
      set;
    }


    public TestSmartCardResult()
    {
    }


    /// <summary>
    /// Copies each value as it is; orig must not be null.
    /// </summary>
    public TestSmartCardResult(TestSmartCardResult orig)
    {
      PinValid = orig.PinValid;
      PinFailReason = orig.PinFailReason;
      // The this. prefix makes plain that the property is assigned here, not the type of the same
      // name.
      this.PrivilegeSource = orig.PrivilegeSource;
      LocalGroupId = orig.LocalGroupId;
      RetrievedDisplayName = orig.RetrievedDisplayName;
      DomainAuthenticationResult = orig.DomainAuthenticationResult;
      DomainName = orig.DomainName;
      RetrievedNofGroupsUserIsMemberOf = orig.RetrievedNofGroupsUserIsMemberOf;
      FirstGroupUserIsMemberOf = orig.FirstGroupUserIsMemberOf;
    }

    /// <summary>
    /// XORs from 0. PinValid always contributes, since bool hashes to 1 for true and 0 for false,
    /// and each optional contributes only when set. A result with PinValid true and every optional
    /// null hashes to 1.
    /// </summary>
    public override int GetHashCode()
    {
      int hashCode = 0;
      // Field 'pin_valid'
      hashCode ^= PinValid.GetHashCode();
      // Optional 'pin_fail_reason'
      if ( PinFailReason != null )
      {
        hashCode ^= PinFailReason.GetHashCode();
      }
      // Optional 'privilege_source'
      if ( PrivilegeSource != null )
      {
        hashCode ^= PrivilegeSource.GetHashCode();
      }
      // Optional 'local_group_id'
      if ( LocalGroupId != null )
      {
        hashCode ^= LocalGroupId.GetHashCode();
      }
      // Optional 'retrieved_display_name'
      if ( RetrievedDisplayName != null )
      {
        hashCode ^= RetrievedDisplayName.GetHashCode();
      }
      // Optional 'domain_authentication_result'
      if ( DomainAuthenticationResult != null )
      {
        hashCode ^= DomainAuthenticationResult.GetHashCode();
      }
      // Optional 'domain_name'
      if ( DomainName != null )
      {
        hashCode ^= DomainName.GetHashCode();
      }
      // Optional 'retrieved_nof_groups_user_is_member_of'
      if ( RetrievedNofGroupsUserIsMemberOf != null )
      {
        hashCode ^= RetrievedNofGroupsUserIsMemberOf.GetHashCode();
      }
      // Optional 'first_group_user_is_member_of'
      if ( FirstGroupUserIsMemberOf != null )
      {
        hashCode ^= FirstGroupUserIsMemberOf.GetHashCode();
      }
      return hashCode;
    }


    public override bool Equals(object obj)
    {
      return (obj is TestSmartCardResult ) && this == (TestSmartCardResult)obj;
    }


    /// <summary>
    /// The same reference or two nulls give true, and a single null side gives false. The nullable
    /// fields use lifted ==, which is true when both are null or both hold equal values, so an
    /// unset LocalGroupId never equals a LocalGroupId of 0.
    /// </summary>
    public static bool operator ==(TestSmartCardResult lhs, TestSmartCardResult rhs)
    {
      bool eq = true;
      if ( object.ReferenceEquals(lhs, rhs) )
      {
        return true;
      }
      if ( ((object)lhs == null) || ((object)rhs == null) )
      {
        return false;
      }
      // Field 'pin_valid'
      eq = eq && lhs.PinValid == rhs.PinValid;
      // Optional 'pin_fail_reason'
      eq = eq && ( lhs.PinFailReason ==  rhs.PinFailReason );
      // Optional 'privilege_source'
      eq = eq && ( lhs.PrivilegeSource ==  rhs.PrivilegeSource );
      // Optional 'local_group_id'
      eq = eq && ( lhs.LocalGroupId ==  rhs.LocalGroupId );
      // Optional 'retrieved_display_name'
      eq = eq && lhs.RetrievedDisplayName == rhs.RetrievedDisplayName;
      // Optional 'domain_authentication_result'
      eq = eq && ( lhs.DomainAuthenticationResult ==  rhs.DomainAuthenticationResult );
      // Optional 'domain_name'
      eq = eq && lhs.DomainName == rhs.DomainName;
      // Optional 'retrieved_nof_groups_user_is_member_of'
      eq = eq && ( lhs.RetrievedNofGroupsUserIsMemberOf ==  rhs.RetrievedNofGroupsUserIsMemberOf );
      // Optional 'first_group_user_is_member_of'
      eq = eq && lhs.FirstGroupUserIsMemberOf == rhs.FirstGroupUserIsMemberOf;
      return eq;
    }


    public static bool operator !=(TestSmartCardResult lhs, TestSmartCardResult rhs)
    {
      return !(lhs == rhs);
    }


    /// <summary>
    /// Prints PinValid with bool.ToString, which gives True or False, then each optional or 'none'.
    /// Example: PinValid false with only LocalGroupId 7 set gives TestSmartCardResult;
    /// pin_valid=False; pin_fail_reason='none'; privilege_source='none'; local_group_id=7, followed
    /// by 'none' for the remaining five fields.
    /// </summary>
    public override string ToString()
    {
      System.Text.StringBuilder sb = new System.Text.StringBuilder();
      sb.Append("TestSmartCardResult");
      // Field 'pin_valid'
      sb.Append("; pin_valid=");
      sb.Append(PinValid.ToString());
      // Optional 'pin_fail_reason'
      if ( PinFailReason != null )
      {
        sb.Append("; pin_fail_reason=");
        sb.Append(PinFailReason.ToString());
      }
      else
      {
        sb.Append("; pin_fail_reason='none'");
      }
      // Optional 'privilege_source'
      if ( PrivilegeSource != null )
      {
        sb.Append("; privilege_source=");
        sb.Append(PrivilegeSource.ToString());
      }
      else
      {
        sb.Append("; privilege_source='none'");
      }
      // Optional 'local_group_id'
      if ( LocalGroupId != null )
      {
        sb.Append("; local_group_id=");
        sb.Append(LocalGroupId.ToString());
      }
      else
      {
        sb.Append("; local_group_id='none'");
      }
      // Optional 'retrieved_display_name'
      if ( RetrievedDisplayName != null )
      {
        sb.Append("; retrieved_display_name=");
        sb.Append(RetrievedDisplayName.ToString());
      }
      else
      {
        sb.Append("; retrieved_display_name='none'");
      }
      // Optional 'domain_authentication_result'
      if ( DomainAuthenticationResult != null )
      {
        sb.Append("; domain_authentication_result=");
        sb.Append(DomainAuthenticationResult.ToString());
      }
      else
      {
        sb.Append("; domain_authentication_result='none'");
      }
      // Optional 'domain_name'
      if ( DomainName != null )
      {
        sb.Append("; domain_name=");
        sb.Append(DomainName.ToString());
      }
      else
      {
        sb.Append("; domain_name='none'");
      }
      // Optional 'retrieved_nof_groups_user_is_member_of'
      if ( RetrievedNofGroupsUserIsMemberOf != null )
      {
        sb.Append("; retrieved_nof_groups_user_is_member_of=");
        sb.Append(RetrievedNofGroupsUserIsMemberOf.ToString());
      }
      else
      {
        sb.Append("; retrieved_nof_groups_user_is_member_of='none'");
      }
      // Optional 'first_group_user_is_member_of'
      if ( FirstGroupUserIsMemberOf != null )
      {
        sb.Append("; first_group_user_is_member_of=");
        sb.Append(FirstGroupUserIsMemberOf.ToString());
      }
      else
      {
        sb.Append("; first_group_user_is_member_of='none'");
      }
      return sb.ToString();
    }
  }


  public static class TestSmartCardResultMarshaller
  {
    /// <summary>
    /// PinValid counts its BoolMarshaller size with no flag. Each of the eight optionals adds 1
    /// flag byte, plus its payload when set. With all optionals null the size is the PinValid size
    /// plus 8, and setting only LocalGroupId adds the IntMarshaller size on top of that.
    /// </summary>
    public static int SizeOf(TestSmartCardResult value)
    {
      return 0 + Ixvera.Proglibs.Ipc2.BoolMarshaller.SizeOf(value.PinValid) + (1 + ((value.PinFailReason == null) ? 0 : AuthenticationFailureReasonMarshaller.SizeOf(value . PinFailReason.Value))) + (1 + ((value.PrivilegeSource == null) ? 0 : PrivilegeSourceMarshaller.SizeOf(value . PrivilegeSource.Value))) + (1 + ((value.LocalGroupId == null) ? 0 : Ixvera.Proglibs.Ipc2.IntMarshaller.SizeOf(value . LocalGroupId.Value))) + (1 + ((value.RetrievedDisplayName == null) ? 0 : Ixvera.Proglibs.Ipc2.StringMarshaller.SizeOf(value . RetrievedDisplayName))) + (1 + ((value.DomainAuthenticationResult == null) ? 0 : DomainOperationResultMarshaller.SizeOf(value . DomainAuthenticationResult.Value))) + (1 + ((value.DomainName == null) ? 0 : Ixvera.Proglibs.Ipc2.StringMarshaller.SizeOf(value . DomainName))) + (1 + ((value.RetrievedNofGroupsUserIsMemberOf == null) ? 0 : Ixvera.Proglibs.Ipc2.IntMarshaller.SizeOf(value . RetrievedNofGroupsUserIsMemberOf.Value))) + (1 + ((value.FirstGroupUserIsMemberOf == null) ? 0 : Ixvera.Proglibs.Ipc2.StringMarshaller.SizeOf(value . FirstGroupUserIsMemberOf)));    }


    /// <summary>
    /// Field order must match Decode exactly. The flags go through BinaryWriter.Write(bool), one
    /// byte each, while PinValid itself goes through BoolMarshaller.
    /// </summary>
    public static void Encode(System.IO.BinaryWriter toSend, TestSmartCardResult item, Ixvera.Proglibs.Ipc2.ConnectionHandler ch, IInterfaceBrokers brokers)
    {
      Ixvera.Proglibs.Ipc2.BoolMarshaller.Encode(toSend, item.PinValid, ch);
      AuthenticationFailureReason? valueItem1 = item.PinFailReason;
      // The flag comes first and the payload only if the value is present; Decode reads the flag
      // with ReadBoolean to learn whether a payload follows.
      toSend.Write(valueItem1 != null);
      if ( valueItem1 != null )
      {
      AuthenticationFailureReasonMarshaller.Encode(toSend, valueItem1.Value, ch);
      }
      PrivilegeSource? valueItem2 = item.PrivilegeSource;
      toSend.Write(valueItem2 != null);
      if ( valueItem2 != null )
      {
      PrivilegeSourceMarshaller.Encode(toSend, valueItem2.Value, ch);
      }
      int? valueItem3 = item.LocalGroupId;
      toSend.Write(valueItem3 != null);
      if ( valueItem3 != null )
      {
      Ixvera.Proglibs.Ipc2.IntMarshaller.Encode(toSend, valueItem3.Value, ch);
      }
      string valueItem4 = item.RetrievedDisplayName;
      toSend.Write(valueItem4 != null);
      if ( valueItem4 != null )
      {
      Ixvera.Proglibs.Ipc2.StringMarshaller.Encode(toSend, valueItem4, ch);
      }
      DomainOperationResult? valueItem5 = item.DomainAuthenticationResult;
      toSend.Write(valueItem5 != null);
      if ( valueItem5 != null )
      {
      DomainOperationResultMarshaller.Encode(toSend, valueItem5.Value, ch);
      }
      string valueItem6 = item.DomainName;
      toSend.Write(valueItem6 != null);
      if ( valueItem6 != null )
      {
      Ixvera.Proglibs.Ipc2.StringMarshaller.Encode(toSend, valueItem6, ch);
      }
      int? valueItem7 = item.RetrievedNofGroupsUserIsMemberOf;
      toSend.Write(valueItem7 != null);
      if ( valueItem7 != null )
      {
      Ixvera.Proglibs.Ipc2.IntMarshaller.Encode(toSend, valueItem7.Value, ch);
      }
      string valueItem8 = item.FirstGroupUserIsMemberOf;
      toSend.Write(valueItem8 != null);
      if ( valueItem8 != null )
      {
      Ixvera.Proglibs.Ipc2.StringMarshaller.Encode(toSend, valueItem8, ch);
      }
    }


    /// <summary>
    /// Reads PinValid, then for each optional field reads one flag byte and, when the flag is true,
    /// the payload. Fields whose flag is false keep their default null.
    /// </summary>
    public static TestSmartCardResult Decode(System.IO.BinaryReader data, Ixvera.Proglibs.Ipc2.ConnectionHandler ch, IInterfaceBrokers brokers)
    {
      TestSmartCardResult item = new TestSmartCardResult {
      PinValid = Ixvera.Proglibs.Ipc2.BoolMarshaller.Decode(data, ch),
      };
      if ( data.ReadBoolean() ) {
      item.PinFailReason = AuthenticationFailureReasonMarshaller.Decode(data, ch);
      }
      if ( data.ReadBoolean() ) {
      item.PrivilegeSource = PrivilegeSourceMarshaller.Decode(data, ch);
      }
      if ( data.ReadBoolean() ) {
      item.LocalGroupId = Ixvera.Proglibs.Ipc2.IntMarshaller.Decode(data, ch);
      }
      if ( data.ReadBoolean() ) {
      item.RetrievedDisplayName = Ixvera.Proglibs.Ipc2.StringMarshaller.Decode(data, ch);
      }
      if ( data.ReadBoolean() ) {
      // Decodes the same payload as the required DomainAuthenticationResult in TestNfcCardResult,
      // but here only after a true flag.
      item.DomainAuthenticationResult = DomainOperationResultMarshaller.Decode(data, ch);
      }
      if ( data.ReadBoolean() ) {
      item.DomainName = Ixvera.Proglibs.Ipc2.StringMarshaller.Decode(data, ch);
      }
      if ( data.ReadBoolean() ) {
      item.RetrievedNofGroupsUserIsMemberOf = Ixvera.Proglibs.Ipc2.IntMarshaller.Decode(data, ch);
      }
      if ( data.ReadBoolean() ) {
      item.FirstGroupUserIsMemberOf = Ixvera.Proglibs.Ipc2.StringMarshaller.Decode(data, ch);
      }
      return item;
    }
  }
}
