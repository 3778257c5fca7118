/*
 * A key/value pair of strings with value equality, hashing and a text form. Its marshaller writes
 * Key then Value and reads them back in the same order. Neither string has a presence flag, and
 * both default to an empty string.
 */
using System;using System.Text;using System.Collections.Generic;using System.Runtime.InteropServices;using Ipc = Ixvera.Proglibs.Ipc2;using System.Runtime.Serialization;using Ixvera.Proglibs.Dus;using System.IO;using Ixvera.IFace.Userlogin;
namespace Ixvera.IFace.Aai {
public class SettingItem {
	public string Key { get; set; } = "";
	public string Value { get; set; } = "";
	public SettingItem() { }
	public SettingItem(SettingItem orig) {
		Key = orig.Key;
		Value = orig.Value;
	}
	/// <summary>
	/// XOR of both string hashes, so swapped pairs such as (a, b) and (b, a) hash alike, although
	/// == still tells them apart.
	/// </summary>
	public override int GetHashCode() {
		int result = 0;
		if (Key != null) {
			result ^= Key.GetHashCode();
		}
		if (Value != null) {
			result ^= Value.GetHashCode();
		}
		return result;
	}

	public override bool Equals(object obj) {
		return obj is SettingItem && this == (SettingItem) obj;
	}

	public static bool operator ==(SettingItem lhs, SettingItem rhs) {
        bool result = true;

		if (ReferenceEquals(lhs, rhs) == true) {
			return true;
		} 

		if (ReferenceEquals(lhs, null) || ReferenceEquals(rhs, null)) {
			return false;
		}


	    // Both strings compare by value, so an item built by the copy constructor is equal to its
	    // original.
	    result &= (lhs.Key == rhs.Key);
	    result &= (lhs.Value == rhs.Value);

		return result;
	
	}

    public static bool operator !=(SettingItem lhs, SettingItem rhs) {
		return !(lhs == rhs);
	}
	
	public override string ToString() {
		StringBuilder result = new StringBuilder();
		result.Append("SettingItem");
    if (Key != null) {
			result.Append("; key=");
			result.Append(Key.ToString());
		} else {
			result.Append("; key='none'");
		}
    if (Value != null) {
			result.Append("; value=");
			result.Append(Value.ToString());
		} else {
			result.Append("; value='none'");
		}
		return result.ToString();
	}

	
}
public static class SettingItemMarshaller {
	public static int SizeOf(SettingItem value) {
		int result = 0;

		// The size is just the two string sizes, matching the two writes in Encode with no flag
		// bytes.
		result += Ipc.StringMarshaller.SizeOf(value.Key);
		result += Ipc.StringMarshaller.SizeOf(value.Value);

		return result;
	}
	public static void Encode(BinaryWriter toSend, SettingItem item, Ipc.ConnectionHandler ch, IInterfaceBrokers brokers) {
		Ipc.StringMarshaller.Encode(toSend, item.Key, ch);
		Ipc.StringMarshaller.Encode(toSend, item.Value, ch);
	}

	public static SettingItem Decode(BinaryReader data, Ipc.ConnectionHandler ch, IInterfaceBrokers brokers) {
		SettingItem result = new SettingItem();

		// Read in the same order Encode writes: Key first, then Value.
		result.Key = Ipc.StringMarshaller.Decode(data, ch);
		result.Value = Ipc.StringMarshaller.Decode(data, ch);

		return result;
	}
}
}
