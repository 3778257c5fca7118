/*
 * Holds the outcome of authenticating a user who is not at the machine, and converts it to and
 * from a byte stream. The result class has a success flag and four optional parts: fail reason,
 * session id, user info and messages. Each optional part counts as absent when it is null. The
 * class also provides value equality, hashing and a text form. The marshaller writes the fields in
 * a fixed order and puts a one-byte presence flag before each optional part, and Decode reads them
 * back in that same order. SizeOf must add up to exactly what Encode writes, because it is used to
 * size a buffer before encoding.
 */
using System;using System.Text;using System.Collections.Generic;using System.Runtime.InteropServices;using Ipc = Ixvera.Proglibs.Ipc2;using System.Runtime.Serialization;using Ixvera.Proglibs.Dus;using System.IO;using Ixvera.IFace.Userlogin;
namespace Ixvera.IFace.Aai {
public class AuthenticateUserNotAtMachineResult {
	public bool Succeeded { get; set; }
	public bool HasFailReason { get { return FailReason != null; } }
	public AuthenticationFailureReason? FailReason { get; set; }
	public bool HasSessionId { get { return SessionId != null; } }
	public int? SessionId { get; set; }
	public bool HasInfo { get { return Info != null; } }
	public LoggedInUser Info { get; set; }
	public bool HasMessages { get { return Messages != null; } }
	public List<UserMessage> Messages { get; set; }
	public AuthenticateUserNotAtMachineResult() { }
	/// <summary>
	/// Copy constructor: Info is rebuilt through the LoggedInUser copy constructor, while Messages
	/// gets a new list filled with the original entries, so adding or removing messages on the copy
	/// leaves orig's list unchanged.
	/// </summary>
	public AuthenticateUserNotAtMachineResult(AuthenticateUserNotAtMachineResult orig) {
		Succeeded = orig.Succeeded;
		FailReason = orig.FailReason;
		SessionId = orig.SessionId;
		Info = orig.Info == null ? null :  new LoggedInUser(orig.Info);
		if (orig.Messages == null) {
			Messages = null;
		} else {
			Messages = new List<UserMessage>(orig.Messages.Count);
			foreach(UserMessage entry in orig.Messages) {
				Messages.Add(entry);
			}
		}
	}
	/// <summary>
	/// Combines the fields with XOR and skips null ones. Because XOR ignores order, reordered
	/// messages give the same hash, and two identical messages cancel each other (h ^ h = 0).
	/// </summary>
	public override int GetHashCode() {
		int result = 0;
		result ^= Succeeded.GetHashCode();
		if (FailReason != null) {
			result ^= FailReason.GetHashCode();
		}
		if (SessionId != null) {
			result ^= SessionId.GetHashCode();
		}
		if (Info != null) {
			result ^= Info.GetHashCode();
		}
		if (Messages != null) {
			foreach (UserMessage message in Messages) {
				result ^= EqualityComparer<UserMessage>.Default.GetHashCode(message);
			}
		}
		return result;
	}

	public override bool Equals(object obj) {
		return obj is AuthenticateUserNotAtMachineResult && this == (AuthenticateUserNotAtMachineResult) obj;
	}

	/// <summary>
	/// Field-by-field equality: the same reference, or both null, counts as equal; if exactly one
	/// side is null they are not equal.
	/// </summary>
	public static bool operator ==(AuthenticateUserNotAtMachineResult lhs, AuthenticateUserNotAtMachineResult rhs) {

		if (ReferenceEquals(lhs, rhs) == true) {
			return true;
		} 

		if (ReferenceEquals(lhs, null) || ReferenceEquals(rhs, null)) {
			return false;
		}

        bool result = true;
	    result &= (lhs.Succeeded == rhs.Succeeded);
	    result &= (lhs.FailReason == rhs.FailReason);
	    result &= (lhs.SessionId == rhs.SessionId);
	    result &= (lhs.Info == rhs.Info);
	    // The Messages lists must be both null or both non-null. When both exist, they must have
	    // equal counts and equal entries at each position. The loop stops at the first mismatch
	    // because result is part of its condition.
	    result &= (lhs.Messages == null && rhs.Messages == null) || (lhs.Messages != null && rhs.Messages != null);
        if (result && lhs.Messages != null) {
			result &= (lhs.Messages.Count == rhs.Messages.Count);
			for(int cpy_i = 0; result && cpy_i < lhs.Messages.Count; cpy_i++) {
				result &= (lhs.Messages[cpy_i] == rhs.Messages[cpy_i]);
			}
        }
		return result;
	
	}

    public static bool operator !=(AuthenticateUserNotAtMachineResult lhs, AuthenticateUserNotAtMachineResult rhs) {
		return !(lhs == rhs);
	}
	
	public override string ToString() {
		StringBuilder result = new StringBuilder();
		result.Append("AuthenticateUserNotAtMachineResult");
		result.Append("; succeeded=");
		result.Append(Succeeded.ToString());
    if (FailReason != null) {
			result.Append("; fail_reason=");
			result.Append(FailReason.ToString());
		} else {
			result.Append("; fail_reason='none'");
		}
    if (SessionId != null) {
			result.Append("; session_id=");
			result.Append(SessionId.ToString());
		} else {
			result.Append("; session_id='none'");
		}
    if (Info != null) {
			result.Append("; info=");
			result.Append(Info.ToString());
		} else {
			result.Append("; info='none'");
		}
    if (Messages != null) {
			result.Append("; messages=");
			result.Append(Messages.ToString());
		} else {
			result.Append("; messages='none'");
		}
		return result.ToString();
	}

	
}
public static class AuthenticateUserNotAtMachineResultMarshaller {
	public static int SizeOf(AuthenticateUserNotAtMachineResult value) {
		int result = 0;

		// Succeeded is always written, so it has no presence flag. Each optional field below costs
		// one flag byte plus its own size when present. For example, a result with only FailReason
		// set needs bool size + (1 + reason size) + 1 + 1 + 1.
		result += Ipc.BoolMarshaller.SizeOf(value.Succeeded);
		result += 1 + (value.FailReason == null ? 0 : AuthenticationFailureReasonMarshaller.SizeOf(value.FailReason.Value));
		result += 1 + (value.SessionId == null ? 0 : Ipc.IntMarshaller.SizeOf(value.SessionId.Value));
		result += 1 + (value.Info == null ? 0 : Ixvera.IFace.Userlogin.LoggedInUserMarshaller.SizeOf(value.Info));
		result += 1 + (value.Messages == null ? 0 : UserMessageListMarshaller.SizeOf(value.Messages));

		return result;
	}
	public static void Encode(BinaryWriter toSend, AuthenticateUserNotAtMachineResult item, Ipc.ConnectionHandler ch, IInterfaceBrokers brokers) {
		Ipc.BoolMarshaller.Encode(toSend, item.Succeeded, ch);
		AuthenticationFailureReason? failReason_value = item.FailReason;
		// BinaryWriter.Write(bool) writes one byte; that byte is the 1 counted for each optional
		// field in SizeOf.
		toSend.Write(failReason_value != null);
		if (failReason_value != null) {
			AuthenticationFailureReasonMarshaller.Encode(toSend, failReason_value.Value, ch);
		}
		int? sessionId_value = item.SessionId;
		toSend.Write(sessionId_value != null);
		if (sessionId_value != null) {
			Ipc.IntMarshaller.Encode(toSend, sessionId_value.Value, ch);
		}
		LoggedInUser info_value = item.Info;
		toSend.Write(info_value != null);
		if (info_value != null) {
			Ixvera.IFace.Userlogin.LoggedInUserMarshaller.Encode(toSend, info_value, ch, brokers);
		}
		List<UserMessage> messages_value = item.Messages;
		toSend.Write(messages_value != null);
		if (messages_value != null) {
			UserMessageListMarshaller.Encode(toSend, messages_value, ch, brokers);
		}
	}

	public static AuthenticateUserNotAtMachineResult Decode(BinaryReader data, Ipc.ConnectionHandler ch, IInterfaceBrokers brokers) {
		// Fields are read in exactly the order Encode writes them. An optional part whose flag is
		// false stays null, as the default constructor leaves it.
		AuthenticateUserNotAtMachineResult result = new AuthenticateUserNotAtMachineResult();
		result.Succeeded = Ipc.BoolMarshaller.Decode(data, ch);
		// If this read gets out of step with Encode, every later field is misread.
		if (data.ReadBoolean()) {
			result.FailReason = AuthenticationFailureReasonMarshaller.Decode(data, ch);
		}
		if (data.ReadBoolean()) {
			result.SessionId = Ipc.IntMarshaller.Decode(data, ch);
		}
		if (data.ReadBoolean()) {
			result.Info = Ixvera.IFace.Userlogin.LoggedInUserMarshaller.Decode(data, ch, brokers);
		}
		if (data.ReadBoolean()) {
			result.Messages = UserMessageListMarshaller.Decode(data, ch, brokers);
		}
		return result;
	}
}
}
