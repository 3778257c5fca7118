using System;

namespace Ixvera.IFace.Aai
{
   /// <summary>
   /// Represents an authentication domain that the device should use.
   /// Only five attributes are required: domain name, fully qualified domain name, authentication strategy, maximum number of entries and timeout.
   /// </summary>
   public class Domain
   {
      /// <summary>
      /// Tells whether the user name suffix attribute is set.
      /// </summary>
      public bool HasUserNameSuffix
      {
         get { return UserNameSuffix != null; }
      }

      /// <summary>
      /// (Optional) The username suffix (for example @CORP.EXAMPLE).
      /// </summary>
      public String UserNameSuffix { get; set; } = null;

      /// <summary>
      /// Tells whether the host name attribute is set.
      /// </summary>
      public bool HasHostName
      {
         get { return HostName != null; }
      }

      /// <summary>
      /// (Optional) The host name (for example 192.168.0.1 or some.domain.name) of the domain controller.
      /// </summary>
      public String HostName { get; set; } = null;

      /// <summary>
      /// Tells whether the port attribute is set.
      /// </summary>
      public bool HasPort
      {
         get { return Port.HasValue; }
      }

      /// <summary>
      /// (Optional) The port number to connect to on the distributed system.
      /// </summary>
      public Int32? Port { get; set; } = null;

      /// <summary>
      /// Tells whether the Is host chosen from detected list attribute is set.
      /// </summary>
      public bool HasIsHostChosenFromDetectedList
      {
         get { return IsHostChosenFromDetectedList.HasValue; }
      }

      /// <summary>
      /// (Optional) Whether the host entry was selected from the list of detected Domain Controllers.
      /// </summary>
      public bool? IsHostChosenFromDetectedList { get; set; } = null;

      /// <summary>
      /// The authentication strategy for logging in to the configured domain.
      /// </summary>
      public DomainAuthenticationStrategy AuthenticationStrategy { get; set; }

      /// <summary>
      /// Tells whether the login user name attribute is set.
      /// </summary>
      public bool HasLoginUserName
      {
         get { return LoginUserName != null; }
      }

      /// <summary>
      /// (Optional) The user name the MFD should use when connecting to the domain.
      /// </summary>
      public String LoginUserName { get; set; } = null;

      /// <summary>
      /// Tells whether the login password attribute is set.
      /// </summary>
      public bool HasLoginPassword
      {
         get { return LoginPassword != null; }
      }

      /// <summary>
      /// (Optional) The password associated with the LoginUserName.
      /// </summary>
      public String LoginPassword { get; set; } = null;

      /// <summary>
      /// Tells whether the search base attribute is set.
      /// </summary>
      public bool HasSearchBase
      {
         get { return SearchBase != null; }
      }

      /// <summary>
      /// (Optional) The search base (for example CN=users,DC=domain,DC=name or top level OUs).
      /// </summary>
      public String SearchBase { get; set; } = null;

      /// <summary>
      /// Maximum number of search entries to return on the call to GetDomains.
      /// </summary>
      public Int32 MaxNofEntries { get; set; }

      /// <summary>
      /// Timeout value in milliseconds; if no reply is received within the time out period, the communication in question will be assumed to have failed.
      /// </summary>
      public Int32 Timeout { get; set; }

      /// <summary>
      /// Represents the EnableForOperatorLogin property.
      /// </summary>
      public bool EnableForOperatorLogin { get; set; } = false;

      /// <summary>
      /// Represents the EnableForScanToEmail property.
      /// </summary>
      public bool EnableForScanToEmail { get; set; } = false;

      /// <summary>
      /// The domain name.
      /// </summary>
      public String DomainName { get; set; } = "";

      /// <summary>
      /// Description of the domain.
      /// </summary>
      public String Description { get; set; } = "";

      /// <summary>
      /// The fully qualified domain name.
      /// </summary>
      public String FullyQualifiedDomainName { get; set; } = "";

      /// <summary>
      /// Search filter used for operator login.
      /// </summary>
      public String OperatorLoginSearchFilter { get; set; } = "";

      /// <summary>
      /// Attribute holding the display name.
      /// </summary>
      public String DisplayNameAttribute { get; set; } = "";

      /// <summary>
      /// Attribute holding the group membership.
      /// </summary>
      public String MemberOfAttribute { get; set; } = "";

      /// <summary>
      /// Search filter used for groups.
      /// </summary>
      public String GroupsSearchFilter { get; set; } = "";

      /// <summary>
      /// Attribute holding the group name.
      /// </summary>
      public String GroupNameAttribute { get; set; } = "";

      /// <summary>
      /// Attribute holding the group description.
      /// </summary>
      public String GroupDescriptionAttribute { get; set; } = "";

      /// <summary>
      /// Attribute holding the group distinguished name.
      /// </summary>
      public String GroupDistinguishedNameAttribute { get; set; } = "";

      /// <summary>
      /// Search filter used for scan to e-mail.
      /// </summary>
      public String ScanToEmailSearchFilter { get; set; } = "";

      /// <summary>
      /// Attribute holding the e-mail address.
      /// </summary>
      public String EmailAddressAttribute { get; set; } = "";

      /// <summary>
      /// Search filter used for NFC card ids.
      /// </summary>
      public String NfcCardIdSearchFilter { get; set; } = "";

      /// <summary>
      /// Only five of the attributes are required: domain name, fully qualified domain name, authentication strategy, maximum number of entries and timeout.
      /// </summary>
      public Domain() : base()
      {
      }

      /// <summary>
      /// Create a deep copy.
      /// </summary>
      /// <param name="orig">Data that will be copied.</param>
      public Domain(Domain orig) : base()
      {
         // Every field is a string, nullable value or enum, so plain assignment is enough for an
         // independent copy. If a reference-type member is ever added, it needs its own copy step
         // here.
         DomainName = orig.DomainName;
         Description = orig.Description;
         FullyQualifiedDomainName = orig.FullyQualifiedDomainName;
         UserNameSuffix = orig.UserNameSuffix;
         HostName = orig.HostName;
         Port = orig.Port;
         IsHostChosenFromDetectedList = orig.IsHostChosenFromDetectedList;
         AuthenticationStrategy = orig.AuthenticationStrategy;
         LoginUserName = orig.LoginUserName;
         LoginPassword = orig.LoginPassword;
         SearchBase = orig.SearchBase;
         MaxNofEntries = orig.MaxNofEntries;
         Timeout = orig.Timeout;
         EnableForOperatorLogin = orig.EnableForOperatorLogin;
         OperatorLoginSearchFilter = orig.OperatorLoginSearchFilter;
         DisplayNameAttribute = orig.DisplayNameAttribute;
         MemberOfAttribute = orig.MemberOfAttribute;
         GroupsSearchFilter = orig.GroupsSearchFilter;
         GroupNameAttribute = orig.GroupNameAttribute;
         GroupDescriptionAttribute = orig.GroupDescriptionAttribute;
         GroupDistinguishedNameAttribute = orig.GroupDistinguishedNameAttribute;
         EnableForScanToEmail = orig.EnableForScanToEmail;
         ScanToEmailSearchFilter = orig.ScanToEmailSearchFilter;
         EmailAddressAttribute = orig.EmailAddressAttribute;
         NfcCardIdSearchFilter = orig.NfcCardIdSearchFilter;
      }

      /// <summary>
      /// Gets the object hash code.
      /// </summary>
      /// <returns>The hash code.</returns>
      public override int GetHashCode()
      {
         // The hash XORs the hashes of the same fields that operator == compares, so equal objects
         // always get equal hashes. A null field contributes nothing. Because XOR cancels out, two
         // fields holding the same string also cancel each other.
         var __result = 0;
         if (DomainName != null) __result ^= DomainName.GetHashCode();
         if (Description != null) __result ^= Description.GetHashCode();
         if (FullyQualifiedDomainName != null) __result ^= FullyQualifiedDomainName.GetHashCode();
         if (UserNameSuffix != null) __result ^= UserNameSuffix.GetHashCode();
         if (HostName != null) __result ^= HostName.GetHashCode();
         if (Port != null) __result ^= Port.GetHashCode();
         if (IsHostChosenFromDetectedList != null) __result ^= IsHostChosenFromDetectedList.GetHashCode();
         // Value-type fields are always mixed in, even when they hold zero or false.
         __result ^= AuthenticationStrategy.GetHashCode();
         if (LoginUserName != null) __result ^= LoginUserName.GetHashCode();
         if (LoginPassword != null) __result ^= LoginPassword.GetHashCode();
         if (SearchBase != null) __result ^= SearchBase.GetHashCode();
         __result ^= MaxNofEntries.GetHashCode();
         __result ^= Timeout.GetHashCode();
         __result ^= EnableForOperatorLogin.GetHashCode();
         if (OperatorLoginSearchFilter != null) __result ^= OperatorLoginSearchFilter.GetHashCode();
         if (DisplayNameAttribute != null) __result ^= DisplayNameAttribute.GetHashCode();
         if (MemberOfAttribute != null) __result ^= MemberOfAttribute.GetHashCode();
         if (GroupsSearchFilter != null) __result ^= GroupsSearchFilter.GetHashCode();
         if (GroupNameAttribute != null) __result ^= GroupNameAttribute.GetHashCode();
         if (GroupDescriptionAttribute != null) __result ^= GroupDescriptionAttribute.GetHashCode();
         if (GroupDistinguishedNameAttribute != null) __result ^= GroupDistinguishedNameAttribute.GetHashCode();
         __result ^= EnableForScanToEmail.GetHashCode();
         if (ScanToEmailSearchFilter != null) __result ^= ScanToEmailSearchFilter.GetHashCode();
         if (EmailAddressAttribute != null) __result ^= EmailAddressAttribute.GetHashCode();
         if (NfcCardIdSearchFilter != null) __result ^= NfcCardIdSearchFilter.GetHashCode();
         return __result;
      }

      /// <summary>
      /// Determines whether an object has the same value as another.
      /// </summary>
      /// <param name="obj">Object to check.</param>
      /// <returns>True if identical.</returns>
      public override bool Equals(Object obj)
      {
         // The 'as' check rejects other types without throwing, so the cast after it cannot fail.
         return ((obj != null) && ((obj as Domain) != null) && (this == (Domain)obj));
      }

      /// <summary>
      /// Checks whether two objects has the same value.
      /// </summary>
      /// <param name="lhs">Left hand side.</param>
      /// <param name="rhs">Right hand side.</param>
      /// <returns>True if identical.</returns>
      public static bool operator ==(Domain lhs, Domain rhs)
      {
         var __result = true;
         // Reference equality is tested first so that comparing an instance with itself, or null
         // with null, returns true before any field is read.
         if (ReferenceEquals(lhs, rhs))
            return true;
         if (ReferenceEquals(lhs, null))
            return false;
         if (ReferenceEquals(rhs, null))
            return false;
         // Strings are compared by value with string ==. Null is equal only to null, so an unset
         // optional field differs from an empty string.
         __result = __result && lhs.DomainName == rhs.DomainName;
         __result = __result && lhs.Description == rhs.Description;
         __result = __result && lhs.FullyQualifiedDomainName == rhs.FullyQualifiedDomainName;
         __result = __result && lhs.UserNameSuffix == rhs.UserNameSuffix;
         __result = __result && lhs.HostName == rhs.HostName;
         // On Nullable<int> and Nullable<bool>, == is true when both are unset or both hold the
         // same value.
         __result = __result && lhs.Port == rhs.Port;
         __result = __result && lhs.IsHostChosenFromDetectedList == rhs.IsHostChosenFromDetectedList;
         __result = __result && lhs.AuthenticationStrategy == rhs.AuthenticationStrategy;
         __result = __result && lhs.LoginUserName == rhs.LoginUserName;
         __result = __result && lhs.LoginPassword == rhs.LoginPassword;
         __result = __result && lhs.SearchBase == rhs.SearchBase;
         __result = __result && lhs.MaxNofEntries == rhs.MaxNofEntries;
         __result = __result && lhs.Timeout == rhs.Timeout;
         __result = __result && lhs.EnableForOperatorLogin == rhs.EnableForOperatorLogin;
         __result = __result && lhs.OperatorLoginSearchFilter == rhs.OperatorLoginSearchFilter;
         __result = __result && lhs.DisplayNameAttribute == rhs.DisplayNameAttribute;
         __result = __result && lhs.MemberOfAttribute == rhs.MemberOfAttribute;
         __result = __result && lhs.GroupsSearchFilter == rhs.GroupsSearchFilter;
         __result = __result && lhs.GroupNameAttribute == rhs.GroupNameAttribute;
         __result = __result && lhs.GroupDescriptionAttribute == rhs.GroupDescriptionAttribute;
         __result = __result && lhs.GroupDistinguishedNameAttribute == rhs.GroupDistinguishedNameAttribute;
         __result = __result && lhs.EnableForScanToEmail == rhs.EnableForScanToEmail;
         __result = __result && lhs.ScanToEmailSearchFilter == rhs.ScanToEmailSearchFilter;
         __result = __result && lhs.EmailAddressAttribute == rhs.EmailAddressAttribute;
         __result = __result && lhs.NfcCardIdSearchFilter == rhs.NfcCardIdSearchFilter;
         return __result;
      }

      /// <summary>
      /// Checks whether two objects do not have the same value.
      /// </summary>
      /// <param name="lhs">Left hand side.</param>
      /// <param name="rhs">Right hand side.</param>
      /// <returns>True if not identical.</returns>
      public static bool operator !=(Domain lhs, Domain rhs)
      {
         return !(lhs == rhs);
      }

      /// <summary>
      /// Returns the object as a string.
      /// </summary>
      /// <returns>The object written out as a string.</returns>
      public override String ToString()
      {
         var strBuilder = new System.Text.StringBuilder();
         strBuilder.Append("Domain");
         if (DomainName != null)
         {
            strBuilder.Append("; domain_name=");
            strBuilder.Append(DomainName.ToString());
         }
         else
         {
            strBuilder.Append("; domain_name='none'");
         }
         if (Description != null)
         {
            strBuilder.Append("; description=");
            strBuilder.Append(Description.ToString());
         }
         else
         {
            strBuilder.Append("; description='none'");
         }
         if (FullyQualifiedDomainName != null)
         {
            strBuilder.Append("; fully_qualified_domain_name=");
            strBuilder.Append(FullyQualifiedDomainName.ToString());
         }
         else
         {
            strBuilder.Append("; fully_qualified_domain_name='none'");
         }
         if (UserNameSuffix != null)
         {
            strBuilder.Append("; user_name_suffix=");
            strBuilder.Append(UserNameSuffix.ToString());
         }
         else
         {
            strBuilder.Append("; user_name_suffix='none'");
         }
         if (HostName != null)
         {
            strBuilder.Append("; host_name=");
            strBuilder.Append(HostName.ToString());
         }
         else
         {
            strBuilder.Append("; host_name='none'");
         }
         if (Port != null)
         {
            strBuilder.Append("; port=");
            strBuilder.Append(Port.ToString());
         }
         else
         {
            strBuilder.Append("; port='none'");
         }
         if (IsHostChosenFromDetectedList != null)
         {
            strBuilder.Append("; is_host_chosen_from_detected_list=");
            strBuilder.Append(IsHostChosenFromDetectedList.ToString());
         }
         else
         {
            strBuilder.Append("; is_host_chosen_from_detected_list='none'");
         }
         // The strategy and the other value-type fields cannot be null, so they are printed
         // without the 'none' branch.
         strBuilder.Append("; authentication_strategy=");
         strBuilder.Append(AuthenticationStrategy.ToString());
         if (LoginUserName != null)
         {
            strBuilder.Append("; login_user_name=");
            strBuilder.Append(LoginUserName.ToString());
         }
         else
         {
            strBuilder.Append("; login_user_name='none'");
         }
         if (LoginPassword != null)
         {
            strBuilder.Append("; login_password='***'");
         }
         else
         {
            strBuilder.Append("; login_password='none'");
         }
         if (SearchBase != null)
         {
            strBuilder.Append("; search_base=");
            strBuilder.Append(SearchBase.ToString());
         }
         else
         {
            strBuilder.Append("; search_base='none'");
         }
         strBuilder.Append("; max_nof_entries=");
         strBuilder.Append(MaxNofEntries.ToString());
         strBuilder.Append("; timeout=");
         strBuilder.Append(Timeout.ToString());
         strBuilder.Append("; enable_for_operator_login=");
         strBuilder.Append(EnableForOperatorLogin.ToString());
         if (OperatorLoginSearchFilter != null)
         {
            strBuilder.Append("; operator_login_search_filter=");
            strBuilder.Append(OperatorLoginSearchFilter.ToString());
         }
         else
         {
            strBuilder.Append("; operator_login_search_filter='none'");
         }
         if (DisplayNameAttribute != null)
         {
            strBuilder.Append("; display_name_attribute=");
            strBuilder.Append(DisplayNameAttribute.ToString());
         }
         else
         {
            strBuilder.Append("; display_name_attribute='none'");
         }
         if (MemberOfAttribute != null)
         {
            strBuilder.Append("; member_of_attribute=");
            strBuilder.Append(MemberOfAttribute.ToString());
         }
         else
         {
            strBuilder.Append("; member_of_attribute='none'");
         }
         if (GroupsSearchFilter != null)
         {
            strBuilder.Append("; groups_search_filter=");
            strBuilder.Append(GroupsSearchFilter.ToString());
         }
         else
         {
            strBuilder.Append("; groups_search_filter='none'");
         }
         if (GroupNameAttribute != null)
         {
            strBuilder.Append("; group_name_attribute=");
            strBuilder.Append(GroupNameAttribute.ToString());
         }
         else
         {
            strBuilder.Append("; group_name_attribute='none'");
         }
         if (GroupDescriptionAttribute != null)
         {
            strBuilder.Append("; group_description_attribute=");
            strBuilder.Append(GroupDescriptionAttribute.ToString());
         }
         else
         {
            strBuilder.Append("; group_description_attribute='none'");
         }
         if (GroupDistinguishedNameAttribute != null)
         {
            strBuilder.Append("; group_distinguished_name_attribute=");
            strBuilder.Append(GroupDistinguishedNameAttribute.ToString());
         }
         else
         {
            strBuilder.Append("; group_distinguished_name_attribute='none'");
         }
         strBuilder.Append("; enable_for_scan_to_email=");
         strBuilder.Append(EnableForScanToEmail.ToString());
         if (ScanToEmailSearchFilter != null)
         {
            strBuilder.Append("; scan_to_email_search_filter=");
            strBuilder.Append(ScanToEmailSearchFilter.ToString());
         }
         else
         {
            strBuilder.Append("; scan_to_email_search_filter='none'");
         }
         if (EmailAddressAttribute != null)
         {
            strBuilder.Append("; email_address_attribute=");
            strBuilder.Append(EmailAddressAttribute.ToString());
         }
         else
         {
            strBuilder.Append("; email_address_attribute='none'");
         }
         if (NfcCardIdSearchFilter != null)
         {
            strBuilder.Append("; nfc_card_id_search_filter=");
            strBuilder.Append(NfcCardIdSearchFilter.ToString());
         }
         else
         {
            strBuilder.Append("; nfc_card_id_search_filter='none'");
         }
         return strBuilder.ToString();
      }
   }

   /// <summary>
   /// Support class for serializing and de-serializing Domain.
   /// </summary>
   public static class DomainMarshaller
   {
      /// <summary>
      /// Calculates the number of bytes that is needed to encode the type.
      /// </summary>
      /// <param name="value">Value to encode.</param>
      /// <returns>Size in bytes.</returns>
      public static Int32 SizeOf(Domain value)
      {
         // This total must match the bytes Encode writes, field for field. Each optional field
         // adds 1 for its presence flag plus the value's size only when it is set. For example, a
         // null HostName adds 1, and a HostName that is set adds 1 plus
         // StringMarshaller.SizeOf(HostName).
         return 0
            + Ixvera.Proglibs.Ipc2.StringMarshaller.SizeOf(value.DomainName)
            + Ixvera.Proglibs.Ipc2.StringMarshaller.SizeOf(value.Description)
            + Ixvera.Proglibs.Ipc2.StringMarshaller.SizeOf(value.FullyQualifiedDomainName)
            + (1 + ((value.UserNameSuffix == null) ? 0 : Ixvera.Proglibs.Ipc2.StringMarshaller.SizeOf(value.UserNameSuffix)))
            + (1 + ((value.HostName == null) ? 0 : Ixvera.Proglibs.Ipc2.StringMarshaller.SizeOf(value.HostName)))
            + (1 + ((!value.Port.HasValue) ? 0 : Ixvera.Proglibs.Ipc2.IntMarshaller.SizeOf((Int32)value.Port)))
            + (1 + ((!value.IsHostChosenFromDetectedList.HasValue) ? 0 : Ixvera.Proglibs.Ipc2.BoolMarshaller.SizeOf((Boolean)value.IsHostChosenFromDetectedList)))
            + DomainAuthenticationStrategyMarshaller.SizeOf(value.AuthenticationStrategy)
            + (1 + ((value.LoginUserName == null) ? 0 : Ixvera.Proglibs.Ipc2.StringMarshaller.SizeOf(value.LoginUserName)))
            + (1 + ((value.LoginPassword == null) ? 0 : Ixvera.Proglibs.Ipc2.StringMarshaller.SizeOf(value.LoginPassword)))
            + (1 + ((value.SearchBase == null) ? 0 : Ixvera.Proglibs.Ipc2.StringMarshaller.SizeOf(value.SearchBase)))
            + Ixvera.Proglibs.Ipc2.IntMarshaller.SizeOf(value.MaxNofEntries)
            + Ixvera.Proglibs.Ipc2.IntMarshaller.SizeOf(value.Timeout)
            + Ixvera.Proglibs.Ipc2.BoolMarshaller.SizeOf(value.EnableForOperatorLogin)
            + Ixvera.Proglibs.Ipc2.StringMarshaller.SizeOf(value.OperatorLoginSearchFilter)
            + Ixvera.Proglibs.Ipc2.StringMarshaller.SizeOf(value.DisplayNameAttribute)
            + Ixvera.Proglibs.Ipc2.StringMarshaller.SizeOf(value.MemberOfAttribute)
            + Ixvera.Proglibs.Ipc2.StringMarshaller.SizeOf(value.GroupsSearchFilter)
            + Ixvera.Proglibs.Ipc2.StringMarshaller.SizeOf(value.GroupNameAttribute)
            + Ixvera.Proglibs.Ipc2.StringMarshaller.SizeOf(value.GroupDescriptionAttribute)
            + Ixvera.Proglibs.Ipc2.StringMarshaller.SizeOf(value.GroupDistinguishedNameAttribute)
            + Ixvera.Proglibs.Ipc2.BoolMarshaller.SizeOf(value.EnableForScanToEmail)
            + Ixvera.Proglibs.Ipc2.StringMarshaller.SizeOf(value.ScanToEmailSearchFilter)
            + Ixvera.Proglibs.Ipc2.StringMarshaller.SizeOf(value.EmailAddressAttribute)
            + Ixvera.Proglibs.Ipc2.StringMarshaller.SizeOf(value.NfcCardIdSearchFilter);
      }

      /// <summary>
      /// Encodes an instance of the type.
      /// </summary>
      /// <param name="toSend">Encoded data of the type.</param>
      /// <param name="item">The value to encode.</param>
      /// <param name="ch">The connection for which the encoding will be used.</param>
      /// <param name="brokers">A list of the brokers that has been found and setup on this device.</param>
      public static void Encode(System.IO.BinaryWriter toSend, Domain item, Ixvera.Proglibs.Ipc2.ConnectionHandler ch, IInterfaceBrokers brokers)
      {
         // Field order here is the wire format: Decode reads fields back in exactly this sequence,
         // and the stream carries no field tags. Reordering, adding or removing a field here
         // without the same change in Decode and SizeOf shifts every later field out of place for
         // the receiver.
         Ixvera.Proglibs.Ipc2.StringMarshaller.Encode(toSend, item.DomainName, ch);
         Ixvera.Proglibs.Ipc2.StringMarshaller.Encode(toSend, item.Description, ch);
         Ixvera.Proglibs.Ipc2.StringMarshaller.Encode(toSend, item.FullyQualifiedDomainName, ch);
         // Each optional field is copied to a local once, so the presence flag and the value
         // written after it both come from the same read of the property.
         var var_UserNameSuffix = item.UserNameSuffix;
         // Optional fields get a one-byte presence flag from BinaryWriter.Write(bool). The value
         // follows only when the flag is true, so an unset field costs one byte and a set one
         // costs one byte plus its encoding.
         toSend.Write((var_UserNameSuffix != null));
         if (var_UserNameSuffix != null)
         {
            Ixvera.Proglibs.Ipc2.StringMarshaller.Encode(toSend, var_UserNameSuffix, ch);
         }
         var var_HostName = item.HostName;
         toSend.Write((var_HostName != null));
         if (var_HostName != null)
         {
            Ixvera.Proglibs.Ipc2.StringMarshaller.Encode(toSend, var_HostName, ch);
         }
         var var_Port = item.Port;
         toSend.Write((var_Port != null));
         if (var_Port != null)
         {
            Ixvera.Proglibs.Ipc2.IntMarshaller.Encode(toSend, (Int32)var_Port, ch);
         }
         var var_IsHostChosenFromDetectedList = item.IsHostChosenFromDetectedList;
         toSend.Write((var_IsHostChosenFromDetectedList != null));
         if (var_IsHostChosenFromDetectedList != null)
         {
            Ixvera.Proglibs.Ipc2.BoolMarshaller.Encode(toSend, (Boolean)var_IsHostChosenFromDetectedList, ch);
         }
         // The strategy is always written, with no presence flag, so every encoded Domain carries
         // one.
         DomainAuthenticationStrategyMarshaller.Encode(toSend, item.AuthenticationStrategy, ch);
         var var_LoginUserName = item.LoginUserName;
         toSend.Write((var_LoginUserName != null));
         if (var_LoginUserName != null)
         {
            Ixvera.Proglibs.Ipc2.StringMarshaller.Encode(toSend, var_LoginUserName, ch);
         }
         var var_LoginPassword = item.LoginPassword;
         toSend.Write((var_LoginPassword != null));
         if (var_LoginPassword != null)
         {
            Ixvera.Proglibs.Ipc2.StringMarshaller.Encode(toSend, var_LoginPassword, ch);
         }
         var var_SearchBase = item.SearchBase;
         toSend.Write((var_SearchBase != null));
         if (var_SearchBase != null)
         {
            Ixvera.Proglibs.Ipc2.StringMarshaller.Encode(toSend, var_SearchBase, ch);
         }
         // MaxNofEntries, Timeout and the two enable flags are plain value types and are always
         // written. Zero is a valid value here and is not treated as unset.
         Ixvera.Proglibs.Ipc2.IntMarshaller.Encode(toSend, item.MaxNofEntries, ch);
         Ixvera.Proglibs.Ipc2.IntMarshaller.Encode(toSend, item.Timeout, ch);
         Ixvera.Proglibs.Ipc2.BoolMarshaller.Encode(toSend, item.EnableForOperatorLogin, ch);
         // The remaining string attributes have no presence flag and go straight to
         // StringMarshaller. They default to an empty string, so a caller that sets one to null
         // relies on whatever StringMarshaller does with null.
         Ixvera.Proglibs.Ipc2.StringMarshaller.Encode(toSend, item.OperatorLoginSearchFilter, ch);
         Ixvera.Proglibs.Ipc2.StringMarshaller.Encode(toSend, item.DisplayNameAttribute, ch);
         Ixvera.Proglibs.Ipc2.StringMarshaller.Encode(toSend, item.MemberOfAttribute, ch);
         Ixvera.Proglibs.Ipc2.StringMarshaller.Encode(toSend, item.GroupsSearchFilter, ch);
         Ixvera.Proglibs.Ipc2.StringMarshaller.Encode(toSend, item.GroupNameAttribute, ch);
         Ixvera.Proglibs.Ipc2.StringMarshaller.Encode(toSend, item.GroupDescriptionAttribute, ch);
         Ixvera.Proglibs.Ipc2.StringMarshaller.Encode(toSend, item.GroupDistinguishedNameAttribute, ch);
         Ixvera.Proglibs.Ipc2.BoolMarshaller.Encode(toSend, item.EnableForScanToEmail, ch);
         Ixvera.Proglibs.Ipc2.StringMarshaller.Encode(toSend, item.ScanToEmailSearchFilter, ch);
         Ixvera.Proglibs.Ipc2.StringMarshaller.Encode(toSend, item.EmailAddressAttribute, ch);
         Ixvera.Proglibs.Ipc2.StringMarshaller.Encode(toSend, item.NfcCardIdSearchFilter, ch);
      }

      /// <summary>
      /// Decodes the encoded data of the type.
      /// </summary>
      /// <param name="data">Encoded data containing the serialized type.</param>
      /// <param name="ch">The connection for which the decoding will be used.</param>
      /// <param name="brokers">A list of the brokers that has been found and setup on this device.</param>
      /// <returns>The decoded instance of the type.</returns>
      public static Domain Decode(System.IO.BinaryReader data, Ixvera.Proglibs.Ipc2.ConnectionHandler ch, IInterfaceBrokers brokers)
      {
         // Decoding starts from a default-constructed Domain, so an optional field whose flag is
         // false keeps its null default instead of being assigned.
         Domain retVal = new Domain();
         retVal.DomainName = Ixvera.Proglibs.Ipc2.StringMarshaller.Decode(data, ch);
         retVal.Description = Ixvera.Proglibs.Ipc2.StringMarshaller.Decode(data, ch);
         retVal.FullyQualifiedDomainName = Ixvera.Proglibs.Ipc2.StringMarshaller.Decode(data, ch);
         // Each ReadBoolean consumes the presence flag that Encode wrote for the next optional
         // field. The value is read only when the flag is true, which keeps the reader in step
         // with the writer.
         if (data.ReadBoolean())
         {
            retVal.UserNameSuffix = Ixvera.Proglibs.Ipc2.StringMarshaller.Decode(data, ch);
         }
         if (data.ReadBoolean())
         {
            retVal.HostName = Ixvera.Proglibs.Ipc2.StringMarshaller.Decode(data, ch);
         }
         if (data.ReadBoolean())
         {
            retVal.Port = Ixvera.Proglibs.Ipc2.IntMarshaller.Decode(data, ch);
         }
         if (data.ReadBoolean())
         {
            retVal.IsHostChosenFromDetectedList = Ixvera.Proglibs.Ipc2.BoolMarshaller.Decode(data, ch);
         }
         // The strategy has no presence flag, which matches Encode.
         retVal.AuthenticationStrategy = DomainAuthenticationStrategyMarshaller.Decode(data, ch);
         if (data.ReadBoolean())
         {
            retVal.LoginUserName = Ixvera.Proglibs.Ipc2.StringMarshaller.Decode(data, ch);
         }
         if (data.ReadBoolean())
         {
            retVal.LoginPassword = Ixvera.Proglibs.Ipc2.StringMarshaller.Decode(data, ch);
         }
         if (data.ReadBoolean())
         {
            retVal.SearchBase = Ixvera.Proglibs.Ipc2.StringMarshaller.Decode(data, ch);
         }
         // The fields from here on are read unconditionally, in the same order Encode writes them.
         retVal.MaxNofEntries = Ixvera.Proglibs.Ipc2.IntMarshaller.Decode(data, ch);
         retVal.Timeout = Ixvera.Proglibs.Ipc2.IntMarshaller.Decode(data, ch);
         retVal.EnableForOperatorLogin = Ixvera.Proglibs.Ipc2.BoolMarshaller.Decode(data, ch);
         retVal.OperatorLoginSearchFilter = Ixvera.Proglibs.Ipc2.StringMarshaller.Decode(data, ch);
         retVal.DisplayNameAttribute = Ixvera.Proglibs.Ipc2.StringMarshaller.Decode(data, ch);
         retVal.MemberOfAttribute = Ixvera.Proglibs.Ipc2.StringMarshaller.Decode(data, ch);
         retVal.GroupsSearchFilter = Ixvera.Proglibs.Ipc2.StringMarshaller.Decode(data, ch);
         retVal.GroupNameAttribute = Ixvera.Proglibs.Ipc2.StringMarshaller.Decode(data, ch);
         retVal.GroupDescriptionAttribute = Ixvera.Proglibs.Ipc2.StringMarshaller.Decode(data, ch);
         retVal.GroupDistinguishedNameAttribute = Ixvera.Proglibs.Ipc2.StringMarshaller.Decode(data, ch);
         retVal.EnableForScanToEmail = Ixvera.Proglibs.Ipc2.BoolMarshaller.Decode(data, ch);
         retVal.ScanToEmailSearchFilter = Ixvera.Proglibs.Ipc2.StringMarshaller.Decode(data, ch);
         retVal.EmailAddressAttribute = Ixvera.Proglibs.Ipc2.StringMarshaller.Decode(data, ch);
         retVal.NfcCardIdSearchFilter = Ixvera.Proglibs.Ipc2.StringMarshaller.Decode(data, ch);
         return retVal;
      }
   }
}
