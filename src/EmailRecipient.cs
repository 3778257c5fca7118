/*
 * Describes one e-mail recipient, made of an optional user id, an address and a display name. It
 * provides value equality, hashing and a text form, and converts to and from a byte stream. On the
 * wire only UserId is optional: it is preceded by a presence byte. The address and display name
 * are written directly, and both default to an empty string.
 */
using System;using System.Text;using System.Collections.Generic;using System.Runtime.InteropServices;using Ipc = Ixvera.Proglibs.Ipc2;using System.Runtime.Serialization;using Ixvera.Proglibs.Dus;using System.IO;using Ixvera.IFace.Userlogin;
namespace Ixvera.IFace.Aai {
public class EmailRecipient {
	public bool HasUserId { get { return UserId != null; } }
	public string UserId { get; set; }
	public string EmailAdddress { get; set; } = "";
	public string UserDisplayName { get; set; } = "";
	public EmailRecipient() { }
	public EmailRecipient(EmailRecipient orig) {
		UserId = orig.UserId;
		EmailAdddress = orig.EmailAdddress;
		UserDisplayName = orig.UserDisplayName;
	}
	/// <summary>
	/// XOR of the three string hashes; a null string adds nothing. Recipients that are equal under
	/// == give equal hashes, because == compares the same three strings.
	/// </summary>
	public override int GetHashCode() {
		int result = 0;
		if (UserId != null) {
			result ^= UserId.GetHashCode();
		}
		if (EmailAdddress != null) {
			result ^= EmailAdddress.GetHashCode();
		}
		if (UserDisplayName != null) {
			result ^= UserDisplayName.GetHashCode();
		}
		return result;
	}

	public override bool Equals(object obj) {
		return obj is EmailRecipient && this == (EmailRecipient) obj;
	}

	/// <summary>
	/// Strings compare by value with ==. Two separately built recipients with the same id, address
	/// and name are therefore equal, and a null UserId equals only another null UserId.
	/// </summary>
	public static bool operator ==(EmailRecipient lhs, EmailRecipient rhs) {
        bool result = true;

		if (ReferenceEquals(lhs, rhs) == true) {
			return true;
		} 

		if (ReferenceEquals(lhs, null) || ReferenceEquals(rhs, null)) {
			return false;
		}


	    result &= (lhs.UserId == rhs.UserId);
	    result &= (lhs.EmailAdddress == rhs.EmailAdddress);
	    result &= (lhs.UserDisplayName == rhs.UserDisplayName);

		return result;
	
	}

    public static bool operator !=(EmailRecipient lhs, EmailRecipient rhs) {
		return !(lhs == rhs);
	}
	
	public override string ToString() {
		StringBuilder result = new StringBuilder();
		result.Append("EmailRecipient");
    if (UserId != null) {
			result.Append("; user_id=");
			result.Append(UserId.ToString());
		} else {
			result.Append("; user_id='none'");
		}
    if (EmailAdddress != null) {
			result.Append("; email_adddress=");
			result.Append(EmailAdddress.ToString());
		} else {
			result.Append("; email_adddress='none'");
		}
    if (UserDisplayName != null) {
			result.Append("; user_display_name=");
			result.Append(UserDisplayName.ToString());
		} else {
			result.Append("; user_display_name='none'");
		}
		return result.ToString();
	}

	
}
public static class EmailRecipientMarshaller {
	public static int SizeOf(EmailRecipient value) {
		int result = 0;

		// UserId costs one flag byte, plus the string size when it is set. For example, with
		// UserId null the total is 1 + size of EmailAdddress + size of UserDisplayName.
		result += 1 + (value.UserId == null ? 0 : Ipc.StringMarshaller.SizeOf(value.UserId));
		result += Ipc.StringMarshaller.SizeOf(value.EmailAdddress);
		result += Ipc.StringMarshaller.SizeOf(value.UserDisplayName);

		return result;
	}
	public static void Encode(BinaryWriter toSend, EmailRecipient item, Ipc.ConnectionHandler ch, IInterfaceBrokers brokers) {
		string userId_value = item.UserId;
		toSend.Write(userId_value != null);
		if (userId_value != null) {
			Ipc.StringMarshaller.Encode(toSend, userId_value, ch);
		}
		Ipc.StringMarshaller.Encode(toSend, item.EmailAdddress, ch);
		Ipc.StringMarshaller.Encode(toSend, item.UserDisplayName, ch);
	}

	public static EmailRecipient Decode(BinaryReader data, Ipc.ConnectionHandler ch, IInterfaceBrokers brokers) {
		EmailRecipient result = new EmailRecipient();
		// The flag written by Encode decides whether a UserId string follows. The reads below must
		// stay in the same order as Encode's writes.
		if (data.ReadBoolean()) {
			result.UserId = Ipc.StringMarshaller.Decode(data, ch);
		}
		result.EmailAdddress = Ipc.StringMarshaller.Decode(data, ch);
		result.UserDisplayName = Ipc.StringMarshaller.Decode(data, ch);
		return result;
	}
}
}
