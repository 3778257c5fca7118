// Stand-in for the outside Ixvera.Proglibs.Ipc2 framework: the byte streams, the proxy and stub
// contracts and the marshallers of the basic types, written from what the aai library calls.
using System;
using System.IO;
using System.Text;

namespace Ixvera.Proglibs.Ipc2
{
	/// <summary>
	/// A buffer of a fixed size, as handed out by ConnectionHandler.Allocate, or the bytes of a
	/// received message.
	/// </summary>
	public class ByteStream
	{
		private readonly MemoryStream mMemory;

		internal ByteStream(byte[] buffer, bool writable)
		{
			mMemory = new MemoryStream(buffer, 0, buffer.Length, writable, true);
			Reader = new BinaryReader(mMemory, Encoding.UTF8);
			Writer = writable ? new BinaryWriter(mMemory, Encoding.UTF8) : null;
		}

		public BinaryReader Reader { get; }
		public BinaryWriter Writer { get; }

		/// <summary>
		/// The bytes written so far.
		/// </summary>
		internal byte[] Written()
		{
			Writer.Flush();
			byte[] result = new byte[mMemory.Position];
			Array.Copy(mMemory.GetBuffer(), result, result.Length);
			return result;
		}

		internal void Dispose()
		{
			mMemory.Dispose();
		}
	}

	/// <summary>
	/// The client side of a remote object: it stands for the stub with StubId on the peer.
	/// </summary>
	public interface IProxy
	{
		int StubId { get; }
		void ReleaseReferences();
		void IncreaseReferenceCount();
	}

	/// <summary>
	/// The receiving side of a remote object: it decodes the calls addressed to Id.
	/// </summary>
	public interface IStub
	{
		int Id { get; }
		object Key { get; }
		bool LogCall(int methodId);
		ByteStream Receive(ByteStream data, ConnectionHandler ch);
		void IncreaseReferenceCount();
		int DecreaseReferenceCount(int amount);
	}

	public static class IntMarshaller
	{
		public static int SizeOf(int value) { return 4; }
		public static void Encode(BinaryWriter toSend, int value, ConnectionHandler ch) { toSend.Write(value); }
		public static int Decode(BinaryReader data, ConnectionHandler ch) { return data.ReadInt32(); }
	}

	public static class ByteMarshaller
	{
		public static int SizeOf(byte value) { return 1; }
		public static void Encode(BinaryWriter toSend, byte value, ConnectionHandler ch) { toSend.Write(value); }
		public static byte Decode(BinaryReader data, ConnectionHandler ch) { return data.ReadByte(); }
	}

	public static class BoolMarshaller
	{
		public static int SizeOf(bool value) { return 1; }
		public static void Encode(BinaryWriter toSend, bool value, ConnectionHandler ch) { toSend.Write(value); }
		public static bool Decode(BinaryReader data, ConnectionHandler ch) { return data.ReadBoolean(); }
	}

	/// <summary>
	/// A string is its UTF-8 byte count as an Int32 (-1 for null) followed by those bytes.
	/// </summary>
	public static class StringMarshaller
	{
		public static int SizeOf(string value)
		{
			return 4 + (value == null ? 0 : Encoding.UTF8.GetByteCount(value));
		}

		public static void Encode(BinaryWriter toSend, string value, ConnectionHandler ch)
		{
			if (value == null)
			{
				toSend.Write(-1);
				return;
			}
			byte[] bytes = Encoding.UTF8.GetBytes(value);
			toSend.Write(bytes.Length);
			toSend.Write(bytes);
		}

		public static string Decode(BinaryReader data, ConnectionHandler ch)
		{
			int length = data.ReadInt32();
			if (length < 0)
			{
				return null;
			}
			byte[] bytes = data.ReadBytes(length);
			if (bytes.Length != length)
			{
				throw new EndOfStreamException("String is cut short");
			}
			return Encoding.UTF8.GetString(bytes);
		}
	}
}
