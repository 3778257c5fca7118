/*
 * Holds a list of sub-key strings and a list of string lists, and converts them to and from a
 * binary stream. The class supplies a deep-copying constructor, list-by-list equality and a hash
 * that agrees with that equality. PossibleValuesMarshaller sizes, writes and reads the two lists
 * in a fixed order, SubKeys first, and hands each list to its own list marshaller.
 */
using System.Text;
using System;

namespace Ixvera.IFace.Aai
{
  public class PossibleValues
  {
    public System.Collections.Generic.List<string> SubKeys
    {
      get;
      set;
    } = new System.Collections.Generic.List<string>();


    public System.Collections.Generic.List<System.Collections.Generic.List<string>> Values
    {
      get;
      set;
    } = new System.Collections.Generic.List<System.Collections.Generic.List<string>>();


    public PossibleValues()
    {
    }


    /// <summary>
    /// Builds fresh outer and inner lists, so later edits to one instance's lists do not show in
    /// the other; the strings themselves are shared. If orig.SubKeys or orig.Values is null, the
    /// empty list from the initializer stays. The copy then has an empty list where orig had null,
    /// and == treats null and empty as different. A null inner list in orig.Values throws at
    /// origList.Count.
    /// </summary>
    public PossibleValues(PossibleValues orig)
    {
      if ( orig.SubKeys != null )
      {
        SubKeys = new System.Collections.Generic.List<string>(orig.SubKeys.Count);
        foreach ( string subKey in orig.SubKeys )
        {
          SubKeys.Add(subKey);
        }
      }
      if ( orig.Values != null )
      {
        Values = new System.Collections.Generic.List<System.Collections.Generic.List<string>>(orig.Values.Count);
        foreach ( System.Collections.Generic.List<string> origList in orig.Values )
        {
          System.Collections.Generic.List<string> copyList = new System.Collections.Generic.List<string>(origList.Count);
          foreach ( string value in origList )
          {
            copyList.Add(value);
          }
          Values.Add(copyList);
        }
      }
    }

    /// <summary>
    /// Hashes the strings in the lists, so two instances that compare equal with == give the same
    /// hash code.
    /// </summary>
    public override int GetHashCode()
    {
      int hashCode = 0;
      if ( SubKeys != null )
      {
        foreach ( string subKey in SubKeys )
        {
          // XOR makes the result ignore order and nesting, and equal strings cancel: SubKeys
          // ["a","a"] with empty Values hashes to 0, the same as an empty instance.
          if ( subKey != null ) hashCode ^= subKey.GetHashCode();
        }
      }
      if ( Values != null )
      {
        foreach ( System.Collections.Generic.List<string> valueList in Values )
        {
          if ( valueList == null ) continue;
          foreach ( string value in valueList )
          {
            if ( value != null ) hashCode ^= value.GetHashCode();
          }
        }
      }
      return hashCode;
    }


    public override bool Equals(object obj)
    {
      return (obj is PossibleValues ) && this == (PossibleValues)obj;
    }


    public static bool operator ==(PossibleValues lhs, PossibleValues rhs)
    {
      if ( object.ReferenceEquals(lhs, rhs) )
      {
        return true;
      }
      if ( ((object)lhs == null) || ((object)rhs == null) )
      {
        return false;
      }
      bool eq = true;
      // Both sides must agree on whether SubKeys is null before counts are compared, so a null
      // list never equals an empty one.
      eq = eq && ( ( lhs.SubKeys == null && rhs.SubKeys == null ) || ( lhs.SubKeys != null && rhs.SubKeys != null ) );
      if ( eq && lhs.SubKeys != null )
      {
        eq = eq && lhs.SubKeys.Count == rhs.SubKeys.Count;
        // The loop body is empty: the step compares element i and then advances, and the eq test
        // in the condition stops at the first mismatch. For ["a","b"] against ["a","c"], i=0 keeps
        // eq true and i=1 sets it false.
        for ( int i = 0; eq && i < lhs.SubKeys.Count; eq = eq && lhs.SubKeys[i] == rhs.SubKeys[i], ++i ) ;
      }
      eq = eq && ( ( lhs.Values == null && rhs.Values == null ) || ( lhs.Values != null && rhs.Values != null ) );
      if ( eq && lhs.Values != null )
      {
        eq = eq && lhs.Values.Count == rhs.Values.Count;
        for ( int i = 0; eq && i < lhs.Values.Count; ++i )
        {
          // Inner lists follow the same rule as the outer ones: matching null-ness first, then
          // equal counts, then a string-by-string comparison.
          eq = eq && ( ( lhs.Values[i] == null && rhs.Values[i] == null ) || ( lhs.Values[i] != null && rhs.Values[i] != null ) );
          if ( eq && lhs.Values[i] != null )
          {
            eq = eq && lhs.Values[i].Count == rhs.Values[i].Count;
            for ( int j = 0; eq && j < lhs.Values[i].Count; eq = eq && lhs.Values[i][j] == rhs.Values[i][j], ++j ) ;
          }
        }
      }
      return eq;
    }


    public static bool operator !=(PossibleValues lhs, PossibleValues rhs)
    {
      return !(lhs == rhs);
    }


    public override string ToString()
    {
      System.Text.StringBuilder sb = new System.Text.StringBuilder();
      sb.Append("PossibleValues");
      if ( SubKeys != null )
      {
        sb.Append("; sub_keys=");
        sb.Append(SubKeys.ToString());
      }
      else
      {
        sb.Append("; sub_keys='none'");
      }
      if ( Values != null )
      {
        sb.Append("; values=");
        sb.Append(Values.ToString());
      }
      else
      {
        sb.Append("; values='none'");
      }
      return sb.ToString();
    }
  }


  public static class PossibleValuesMarshaller
  {
    /// <summary>
    /// Adds the two list sizes with no presence bytes, because both lists are always written; value
    /// must not be null.
    /// </summary>
    public static int SizeOf(PossibleValues value)
    {
      return 0 + SettingKeysMarshaller.SizeOf(value.SubKeys) + SettingValuesListMarshaller.SizeOf(value.Values);    }


    public static void Encode(System.IO.BinaryWriter toSend, PossibleValues item, Ixvera.Proglibs.Ipc2.ConnectionHandler ch, IInterfaceBrokers brokers)
    {
      System.Collections.Generic.List<string> valueItem0 = item.SubKeys;
      // Both lists are required on the wire, and each is checked with Dus.Assert before its
      // marshaller writes it.
      Ixvera.Proglibs.Dus.Dus.Assert(valueItem0 != null, "Marshalling error: Non-optional element \'item.SubKeys\' in struct \'PossibleValues\' is null!", "DUS", "C:\\agent01\\_work\\5\\b\\Release_x64\\interfaces\\InterMediates\\aai.ifcodegen\\generated\\cs2\\aai\\csharp2\\src\\PossibleValuesMarshaller.cs", 33, "Encode") ;
      SettingKeysMarshaller.Encode(toSend, valueItem0, ch, brokers);
      System.Collections.Generic.List<System.Collections.Generic.List<string>> valueItem1 = item.Values;
      Ixvera.Proglibs.Dus.Dus.Assert(valueItem1 != null, "Marshalling error: Non-optional element \'item.Values\' in struct \'PossibleValues\' is null!", "DUS", "C:\\agent01\\_work\\5\\b\\Release_x64\\interfaces\\InterMediates\\aai.ifcodegen\\generated\\cs2\\aai\\csharp2\\src\\PossibleValuesMarshaller.cs", 36, "Encode") ;
      SettingValuesListMarshaller.Encode(toSend, valueItem1, ch, brokers);
    }


    public static PossibleValues Decode(System.IO.BinaryReader data, Ixvera.Proglibs.Ipc2.ConnectionHandler ch, IInterfaceBrokers brokers)
    {
      // Object initializers run in textual order, so SubKeys is read before Values, matching the
      // order Encode writes them.
      PossibleValues item = new PossibleValues {
      SubKeys = SettingKeysMarshaller.Decode(data, ch, brokers),
      Values = SettingValuesListMarshaller.Decode(data, ch, brokers),
      };
      return item;
    }
  }
}
