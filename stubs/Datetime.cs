// Stand-in for the outside Ixvera.IFace.Datetime interface library: its point in time, broker and
// marshaller, written from what the aai library calls.
using System.IO;
using Ixvera.Proglibs.Ipc2;

namespace Ixvera.IFace.Datetime
{
	public interface IInterfaceBrokers
	{
		InterfaceBroker Datetime { get; }
	}

	public class InterfaceBroker
	{
	}

	/// <summary>
	/// A point in time, kept in UTC.
	/// </summary>
	public class DateTime
	{
		public DateTime(System.DateTime value)
		{
			Value = value.ToUniversalTime();
		}

		public DateTime(DateTime orig)
		{
			Value = orig.Value;
		}

		public System.DateTime Value { get; }

		public override bool Equals(object obj)
		{
			return obj is DateTime && this == (DateTime)obj;
		}

		public override int GetHashCode()
		{
			return Value.GetHashCode();
		}

		public static bool operator ==(DateTime lhs, DateTime rhs)
		{
			if (ReferenceEquals(lhs, null) || ReferenceEquals(rhs, null))
			{
				return ReferenceEquals(lhs, rhs);
			}
			return lhs.Value == rhs.Value;
		}

		public static bool operator !=(DateTime lhs, DateTime rhs)
		{
			return !(lhs == rhs);
		}

		public override string ToString()
		{
			return Value.ToString("o");
		}
	}

	/// <summary>
	/// The UTC ticks as an Int64.
	/// </summary>
	public static class DateTimeMarshaller
	{
		public static int SizeOf(DateTime value) { return 8; }

		public static void Encode(BinaryWriter toSend, DateTime value, ConnectionHandler ch, IInterfaceBrokers brokers)
		{
			toSend.Write(value.Value.Ticks);
		}

		public static DateTime Decode(BinaryReader data, ConnectionHandler ch, IInterfaceBrokers brokers)
		{
			return new DateTime(new System.DateTime(data.ReadInt64(), System.DateTimeKind.Utc));
		}
	}
}
