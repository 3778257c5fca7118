// Stand-in for the outside Ixvera.IFace.Userlogin interface library: the types of it that the aai
// library uses, with their marshallers, written from what the aai library calls.
using System.Collections.Generic;
using System.IO;
using Ixvera.Proglibs.Ipc2;

namespace Ixvera.IFace.Userlogin
{
	public interface IInterfaceBrokers
	{
	}

	public enum UserName
	{
		Operator,
		KeyOperator,
		MaintenanceOperator,
		Administrator,
		Service,
		Custom
	}

	public enum Privilege
	{
		RunJobs,
		ManageJobs,
		ManageUsers,
		Maintenance,
		Service
	}

	/// <summary>
	/// Names a user: one of the fixed users, or a custom one by CustomName.
	/// </summary>
	public class UserLoginId
	{
		public UserName Name { get; set; }
		public string CustomName { get; set; }
	}

	/// <summary>
	/// A user logged in for the session SessionId.
	/// </summary>
	public class LoggedInUser
	{
		public int SessionId { get; set; }
		public string UserPrincipalName { get; set; }
		public List<Privilege> Privileges { get; set; } = new List<Privilege>();

		public LoggedInUser()
		{
		}

		public LoggedInUser(LoggedInUser orig)
		{
			SessionId = orig.SessionId;
			UserPrincipalName = orig.UserPrincipalName;
			Privileges = new List<Privilege>(orig.Privileges);
		}

		public override bool Equals(object obj)
		{
			return obj is LoggedInUser && this == (LoggedInUser)obj;
		}

		public override int GetHashCode()
		{
			return SessionId ^ (UserPrincipalName == null ? 0 : UserPrincipalName.GetHashCode()) ^ Privileges.Count;
		}

		public static bool operator ==(LoggedInUser lhs, LoggedInUser rhs)
		{
			if (ReferenceEquals(lhs, rhs))
			{
				return true;
			}
			if (ReferenceEquals(lhs, null) || ReferenceEquals(rhs, null))
			{
				return false;
			}
			return lhs.SessionId == rhs.SessionId && lhs.UserPrincipalName == rhs.UserPrincipalName
				&& System.Linq.Enumerable.SequenceEqual(lhs.Privileges, rhs.Privileges);
		}

		public static bool operator !=(LoggedInUser lhs, LoggedInUser rhs)
		{
			return !(lhs == rhs);
		}

		public override string ToString()
		{
			return "LoggedInUser; session_id=" + SessionId + "; user_principal_name=" + UserPrincipalName
				+ "; privileges=" + string.Join(",", Privileges);
		}
	}

	public static class UserNameMarshaller
	{
		public static int SizeOf(UserName value) { return 4; }
		public static void Encode(BinaryWriter toSend, UserName value, ConnectionHandler ch) { toSend.Write((int)value); }
		public static UserName Decode(BinaryReader data, ConnectionHandler ch) { return (UserName)data.ReadInt32(); }
	}

	/// <summary>
	/// Name, then a presence flag and CustomName when it is set.
	/// </summary>
	public static class UserLoginIdMarshaller
	{
		public static int SizeOf(UserLoginId value)
		{
			return 4 + 1 + (value.CustomName == null ? 0 : StringMarshaller.SizeOf(value.CustomName));
		}

		public static void Encode(BinaryWriter toSend, UserLoginId value, ConnectionHandler ch, IInterfaceBrokers brokers)
		{
			UserNameMarshaller.Encode(toSend, value.Name, ch);
			toSend.Write(value.CustomName != null);
			if (value.CustomName != null)
			{
				StringMarshaller.Encode(toSend, value.CustomName, ch);
			}
		}

		public static UserLoginId Decode(BinaryReader data, ConnectionHandler ch, IInterfaceBrokers brokers)
		{
			var result = new UserLoginId();
			result.Name = UserNameMarshaller.Decode(data, ch);
			if (data.ReadBoolean())
			{
				result.CustomName = StringMarshaller.Decode(data, ch);
			}
			return result;
		}
	}

	/// <summary>
	/// The count (Int32), then each privilege as an Int32.
	/// </summary>
	public static class PrivilegeListMarshaller
	{
		public static int SizeOf(List<Privilege> value)
		{
			return 4 + 4 * value.Count;
		}

		public static void Encode(BinaryWriter toSend, List<Privilege> value, ConnectionHandler ch, IInterfaceBrokers brokers)
		{
			toSend.Write(value.Count);
			foreach (Privilege privilege in value)
			{
				toSend.Write((int)privilege);
			}
		}

		public static List<Privilege> Decode(BinaryReader data, ConnectionHandler ch, IInterfaceBrokers brokers)
		{
			int count = data.ReadInt32();
			if (count < 0)
			{
				throw new InvalidDataException("Negative list count: " + count);
			}
			var result = new List<Privilege>();
			for (int i = 0; i < count; i++)
			{
				result.Add((Privilege)data.ReadInt32());
			}
			return result;
		}
	}

	/// <summary>
	/// SessionId, UserPrincipalName, then the privileges.
	/// </summary>
	public static class LoggedInUserMarshaller
	{
		public static int SizeOf(LoggedInUser value)
		{
			return 4 + StringMarshaller.SizeOf(value.UserPrincipalName) + PrivilegeListMarshaller.SizeOf(value.Privileges);
		}

		public static void Encode(BinaryWriter toSend, LoggedInUser value, ConnectionHandler ch, IInterfaceBrokers brokers)
		{
			IntMarshaller.Encode(toSend, value.SessionId, ch);
			StringMarshaller.Encode(toSend, value.UserPrincipalName, ch);
			PrivilegeListMarshaller.Encode(toSend, value.Privileges, ch, brokers);
		}

		public static LoggedInUser Decode(BinaryReader data, ConnectionHandler ch, IInterfaceBrokers brokers)
		{
			var result = new LoggedInUser();
			result.SessionId = IntMarshaller.Decode(data, ch);
			result.UserPrincipalName = StringMarshaller.Decode(data, ch);
			result.Privileges = PrivilegeListMarshaller.Decode(data, ch, brokers);
			return result;
		}
	}
}
