/*
 * Holds one card user's record: two required strings that start out empty and four optional
 * values, where null means absent and each has a Has property that tests for null. The copy
 * constructor, the equality operators, Equals and GetHashCode all walk the same six fields in the
 * same order. ToString prints those fields in that order, writing 'none' for any null value.
 */
using System.Text;
using System;

namespace Ixvera.IFace.Aai
{
  public class CardUser
  {
    public string UserPrincipalName
    {
      get;
      set;
    } = "";


    public string FullName
    {
      get;
      set;
    } = "";


    public bool HasCertificateHash
    {
      get
      {
        // Absence is marked only by null, so an empty string still counts as a present hash.
        return CertificateHash != null;
      }
    }


    public string CertificateHash
    {
      get;
      set;
    }


    public bool HasBeginDate
    {
      get
      {
        return BeginDate != (Ixvera.IFace.Datetime.DateTime)null;
      }
    }


    public Ixvera.IFace.Datetime.DateTime BeginDate
    {
      get;
      set;
    }


    public bool HasExpirationDate
    {
      get
      {
        return ExpirationDate != (Ixvera.IFace.Datetime.DateTime)null;
      }
    }


    public Ixvera.IFace.Datetime.DateTime ExpirationDate
    {
      get;
      set;
    }


    public bool HasFormattedUid
    {
      get
      {
        return FormattedUid != null;
      }
    }


    public string FormattedUid
    {
      get;
      set;
    }


    public CardUser()
    {
    }


    /// <summary>
    /// Copies a user field by field, and orig must not be null or the first read throws
    /// NullReferenceException. Strings are shared by reference, which is harmless because .NET
    /// strings are immutable. Each non-null date is rebuilt with new DateTime(...), so the copy
    /// does not reuse the original's date references.
    /// </summary>
    public CardUser(CardUser orig)
    {
      UserPrincipalName = orig.UserPrincipalName;
      FullName = orig.FullName;
      CertificateHash = orig.CertificateHash;
      Ixvera.IFace.Datetime.DateTime origBeginDate = orig.BeginDate;
      BeginDate = ( origBeginDate == (Ixvera.IFace.Datetime.DateTime)null ) ? null : new Ixvera.IFace.Datetime.DateTime(origBeginDate);
      Ixvera.IFace.Datetime.DateTime origExpirationDate = orig.ExpirationDate;
      ExpirationDate = ( origExpirationDate == (Ixvera.IFace.Datetime.DateTime)null ) ? null : new Ixvera.IFace.Datetime.DateTime(origExpirationDate);
      FormattedUid = orig.FormattedUid;
    }

    /// <summary>
    /// Starts at 0 and XORs in the hash of each non-null field, so absent optionals add nothing. A
    /// user whose four optionals are all null hashes to UserPrincipalName's hash XOR FullName's
    /// hash.
    /// </summary>
    public override int GetHashCode()
    {
      int hashCode = 0;
      // Field 'user_principal_name'
      if ( UserPrincipalName != null )
      {
        hashCode ^= UserPrincipalName.GetHashCode();
      }
      // Field 'full_name'
      if ( FullName != null )
      {
        hashCode ^= FullName.GetHashCode();
      }
      // Optional 'certificate_hash'
      if ( CertificateHash != null )
      {
        hashCode ^= CertificateHash.GetHashCode();
      }
      // Optional 'begin_date'
      if ( BeginDate != (Ixvera.IFace.Datetime.DateTime)null )
      {
        hashCode ^= BeginDate.GetHashCode();
      }
      // Optional 'expiration_date'
      if ( ExpirationDate != (Ixvera.IFace.Datetime.DateTime)null )
      {
        hashCode ^= ExpirationDate.GetHashCode();
      }
      // Optional 'formatted_uid'
      if ( FormattedUid != null )
      {
        hashCode ^= FormattedUid.GetHashCode();
      }
      return hashCode;
    }


    public override bool Equals(object obj)
    {
      // A null or non-CardUser obj fails the is test, so Equals(null) is false; otherwise operator
      // == decides field by field.
      return (obj is CardUser ) && this == (CardUser)obj;
    }


    /// <summary>
    /// Returns true for the same reference, including both null, and false when exactly one side is
    /// null. The casts to object keep those null tests from recursing into this operator. Otherwise
    /// every field must match: strings by value and the other optionals by their own ==, so a null
    /// field equals only null.
    /// </summary>
    public static bool operator ==(CardUser lhs, CardUser rhs)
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
      // Field 'user_principal_name'
      eq = eq && lhs.UserPrincipalName == rhs.UserPrincipalName;
      // Field 'full_name'
      eq = eq && lhs.FullName == rhs.FullName;
      // Optional 'certificate_hash'
      eq = eq && lhs.CertificateHash == rhs.CertificateHash;
      // Optional 'begin_date'
      eq = eq && lhs.BeginDate == rhs.BeginDate;
      // Optional 'expiration_date'
      eq = eq && lhs.ExpirationDate == rhs.ExpirationDate;
      // Optional 'formatted_uid'
      eq = eq && lhs.FormattedUid == rhs.FormattedUid;
      return eq;
    }


    public static bool operator !=(CardUser lhs, CardUser rhs)
    {
      return !(lhs == rhs);
    }


    /// <summary>
    /// Example: a user with UserPrincipalName "a", FullName "" and nothing else gives CardUser;
    /// user_principal_name=a; full_name=; certificate_hash='none'; begin_date='none';
    /// expiration_date='none'; formatted_uid='none'.
    /// </summary>
    public override string ToString()
    {
      System.Text.StringBuilder sb = new System.Text.StringBuilder();
      sb.Append("CardUser");
      // Field 'user_principal_name'
      if ( UserPrincipalName != null )
      {
        sb.Append("; user_principal_name=");
        sb.Append(UserPrincipalName.ToString());
      }
      else
      {
        sb.Append("; user_principal_name='none'");
      }
      // Field 'full_name'
      if ( FullName != null )
      {
        sb.Append("; full_name=");
        sb.Append(FullName.ToString());
      }
      else
      {
        sb.Append("; full_name='none'");
      }
      // Optional 'certificate_hash'
      if ( CertificateHash != null )
      {
        sb.Append("; certificate_hash=");
        sb.Append(CertificateHash.ToString());
      }
      else
      {
        sb.Append("; certificate_hash='none'");
      }
      // Optional 'begin_date'
      if ( BeginDate != (Ixvera.IFace.Datetime.DateTime)null )
      {
        sb.Append("; begin_date=");
        sb.Append(BeginDate.ToString());
      }
      else
      {
        sb.Append("; begin_date='none'");
      }
      // Optional 'expiration_date'
      if ( ExpirationDate != (Ixvera.IFace.Datetime.DateTime)null )
      {
        sb.Append("; expiration_date=");
        sb.Append(ExpirationDate.ToString());
      }
      else
      {
        sb.Append("; expiration_date='none'");
      }
      // Optional 'formatted_uid'
      if ( FormattedUid != null )
      {
        sb.Append("; formatted_uid=");
        sb.Append(FormattedUid.ToString());
      }
      else
      {
        sb.Append("; formatted_uid='none'");
      }
      return sb.ToString();
    }
  }
}
