/*
 * Carries a result record: a domain name and a domain operation result that are always present,
 * plus four optional retrieved values where null means not retrieved. The class offers copying,
 * field-by-field equality, a matching XOR hash and a readable dump. TestNfcCardResultMarshaller
 * writes the two required fields directly and puts a one-byte presence flag before each optional
 * field. Decode reads everything back in exactly that order, so both sides must agree on field
 * order.
 */
using System.Text;

namespace Ixvera.IFace.Aai
{
  public class TestNfcCardResult
  {
    public string DomainName
    {
      get;
      set;
    } = "";


    /// <summary>
    /// This property is not nullable, so unlike the other fields it is always hashed, compared and
    /// printed. It is also always encoded without a presence flag.
    /// </summary>
    public DomainOperationResult DomainAuthenticationResult
    {
      get;
      set;
    }


    public bool HasRetrievedUserPrincipalName
    {
      get
      {
        return RetrievedUserPrincipalName != null;
      }
    }


    public string RetrievedUserPrincipalName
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


    public TestNfcCardResult()
    {
    }


    /// <summary>
    /// Copies each field's value or reference as it is; orig must not be null.
    /// </summary>
    public TestNfcCardResult(TestNfcCardResult orig)
    {
      DomainName = orig.DomainName;
      DomainAuthenticationResult = orig.DomainAuthenticationResult;
      RetrievedUserPrincipalName = orig.RetrievedUserPrincipalName;
      RetrievedDisplayName = orig.RetrievedDisplayName;
      RetrievedNofGroupsUserIsMemberOf = orig.RetrievedNofGroupsUserIsMemberOf;
      FirstGroupUserIsMemberOf = orig.FirstGroupUserIsMemberOf;
    }

    /// <summary>
    /// Only fields that are set take part. A result with just DomainName and
    /// DomainAuthenticationResult set hashes as those two hashes XORed together.
    /// </summary>
    public override int GetHashCode()
    {
      int hashCode = 0;
      // Field 'domain_name'
      if ( DomainName != null )
      {
        hashCode ^= DomainName.GetHashCode();
      }
      // Field 'domain_authentication_result'
      hashCode ^= DomainAuthenticationResult.GetHashCode();
      // Optional 'retrieved_user_principal_name'
      if ( RetrievedUserPrincipalName != null )
      {
        hashCode ^= RetrievedUserPrincipalName.GetHashCode();
      }
      // Optional 'retrieved_display_name'
      if ( RetrievedDisplayName != null )
      {
        hashCode ^= RetrievedDisplayName.GetHashCode();
      }
      // Optional 'retrieved_nof_groups_user_is_member_of'
      if ( RetrievedNofGroupsUserIsMemberOf != null )
      {
        // For a non-null int?, GetHashCode returns the hash of the wrapped int.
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
      return (obj is TestNfcCardResult ) && this == (TestNfcCardResult)obj;
    }


    /// <summary>
    /// The same reference or two nulls give true, and one null side gives false. The nullable group
    /// count uses lifted ==, where null equals null and null never equals a number; null against 0,
    /// for example, is false.
    /// </summary>
    public static bool operator ==(TestNfcCardResult lhs, TestNfcCardResult rhs)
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
      // Field 'domain_name'
      eq = eq && lhs.DomainName == rhs.DomainName;
      // Field 'domain_authentication_result'
      eq = eq && lhs.DomainAuthenticationResult == rhs.DomainAuthenticationResult;
      // Optional 'retrieved_user_principal_name'
      eq = eq && lhs.RetrievedUserPrincipalName == rhs.RetrievedUserPrincipalName;
      // Optional 'retrieved_display_name'
      eq = eq && lhs.RetrievedDisplayName == rhs.RetrievedDisplayName;
      // Optional 'retrieved_nof_groups_user_is_member_of'
      eq = eq && ( lhs.RetrievedNofGroupsUserIsMemberOf ==  rhs.RetrievedNofGroupsUserIsMemberOf );
      // Optional 'first_group_user_is_member_of'
      eq = eq && lhs.FirstGroupUserIsMemberOf == rhs.FirstGroupUserIsMemberOf;
      return eq;
    }


    public static bool operator !=(TestNfcCardResult lhs, TestNfcCardResult rhs)
    {
      return !(lhs == rhs);
    }


    /// <summary>
    /// Prints every field in declaration order, with 'none' for null values. The required
    /// DomainAuthenticationResult is always printed through its own ToString.
    /// </summary>
    public override string ToString()
    {
      System.Text.StringBuilder sb = new System.Text.StringBuilder();
      sb.Append("TestNfcCardResult");
      // Field 'domain_name'
      if ( DomainName != null )
      {
        sb.Append("; domain_name=");
        sb.Append(DomainName.ToString());
      }
      else
      {
        sb.Append("; domain_name='none'");
      }
      // Field 'domain_authentication_result'
      sb.Append("; domain_authentication_result=");
      sb.Append(DomainAuthenticationResult.ToString());
      // Optional 'retrieved_user_principal_name'
      if ( RetrievedUserPrincipalName != null )
      {
        sb.Append("; retrieved_user_principal_name=");
        sb.Append(RetrievedUserPrincipalName.ToString());
      }
      else
      {
        sb.Append("; retrieved_user_principal_name='none'");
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


  public static class TestNfcCardResultMarshaller
  {
    /// <summary>
    /// Each required field counts only its own size. Each optional field adds 1 for its presence
    /// flag, plus its payload size when it is set. With all four optionals null, the size is the
    /// two required sizes plus 4.
    /// </summary>
    public static int SizeOf(TestNfcCardResult value)
    {
      return 0 + Ixvera.Proglibs.Ipc2.StringMarshaller.SizeOf(value.DomainName) + DomainOperationResultMarshaller.SizeOf(value.DomainAuthenticationResult) + (1 + ((value.RetrievedUserPrincipalName == null) ? 0 : Ixvera.Proglibs.Ipc2.StringMarshaller.SizeOf(value . RetrievedUserPrincipalName))) + (1 + ((value.RetrievedDisplayName == null) ? 0 : Ixvera.Proglibs.Ipc2.StringMarshaller.SizeOf(value . RetrievedDisplayName))) + (1 + ((value.RetrievedNofGroupsUserIsMemberOf == null) ? 0 : Ixvera.Proglibs.Ipc2.IntMarshaller.SizeOf(value . RetrievedNofGroupsUserIsMemberOf.Value))) + (1 + ((value.FirstGroupUserIsMemberOf == null) ? 0 : Ixvera.Proglibs.Ipc2.StringMarshaller.SizeOf(value . FirstGroupUserIsMemberOf)));    }


    /// <summary>
    /// Writes the fields in declaration order, and Decode reads them in the same order. Moving or
    /// adding a field on one side without the other misaligns every later read.
    /// </summary>
    public static void Encode(System.IO.BinaryWriter toSend, TestNfcCardResult item, Ixvera.Proglibs.Ipc2.ConnectionHandler ch, IInterfaceBrokers brokers)
    {
      Ixvera.Proglibs.Ipc2.StringMarshaller.Encode(toSend, item.DomainName, ch);
      DomainOperationResultMarshaller.Encode(toSend, item.DomainAuthenticationResult, ch);
      string valueItem2 = item.RetrievedUserPrincipalName;
      // BinaryWriter.Write(bool) emits a single byte that is true when the value follows; this is
      // the 1 that SizeOf adds for each optional field.
      toSend.Write(valueItem2 != null);
      if ( valueItem2 != null )
      {
      Ixvera.Proglibs.Ipc2.StringMarshaller.Encode(toSend, valueItem2, ch);
      }
      string valueItem3 = item.RetrievedDisplayName;
      toSend.Write(valueItem3 != null);
      if ( valueItem3 != null )
      {
      Ixvera.Proglibs.Ipc2.StringMarshaller.Encode(toSend, valueItem3, ch);
      }
      int? valueItem4 = item.RetrievedNofGroupsUserIsMemberOf;
      toSend.Write(valueItem4 != null);
      if ( valueItem4 != null )
      {
      Ixvera.Proglibs.Ipc2.IntMarshaller.Encode(toSend, valueItem4.Value, ch);
      }
      string valueItem5 = item.FirstGroupUserIsMemberOf;
      toSend.Write(valueItem5 != null);
      if ( valueItem5 != null )
      {
      Ixvera.Proglibs.Ipc2.StringMarshaller.Encode(toSend, valueItem5, ch);
      }
    }


    /// <summary>
    /// The two required fields are decoded first, inside the initializer, which evaluates them in
    /// textual order. The optionals are then read flag by flag, and each stays null when its flag
    /// is false.
    /// </summary>
    public static TestNfcCardResult Decode(System.IO.BinaryReader data, Ixvera.Proglibs.Ipc2.ConnectionHandler ch, IInterfaceBrokers brokers)
    {
      TestNfcCardResult item = new TestNfcCardResult {
      DomainName = Ixvera.Proglibs.Ipc2.StringMarshaller.Decode(data, ch),
      DomainAuthenticationResult = DomainOperationResultMarshaller.Decode(data, ch),
      };
      // ReadBoolean consumes the flag byte that Encode wrote, and a true flag means the payload
      // comes next in the stream.
      if ( data.ReadBoolean() ) {
      item.RetrievedUserPrincipalName = Ixvera.Proglibs.Ipc2.StringMarshaller.Decode(data, ch);
      }
      if ( data.ReadBoolean() ) {
      item.RetrievedDisplayName = Ixvera.Proglibs.Ipc2.StringMarshaller.Decode(data, ch);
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
