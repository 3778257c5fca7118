using System;

namespace Ixvera.IFace.Aai
{
   /// <summary>
   /// Defines a domain user group.
   /// <para/>
   /// Default constructor initializes all its required attributes to valid values.
   /// </summary>
   public class DomainGroup
   {
      /// <summary>
      /// The distinguished name or alternate unique ID for a domain row.
      /// </summary>
      public String Name { get; set; } = "";

      /// <summary>
      /// Description of the domain group.
      /// </summary>
      public String Description { get; set; } = "";

      /// <summary>
      /// The distinguished name or alternate unique ID of the user entry.
      /// </summary>
      public String DistinguishedName { get; set; } = "";

      /// <summary>
      /// The default constructor.
      /// </summary>
      public DomainGroup() : base()
      {
      }

      /// <summary>
      /// Create a deep copy.
      /// </summary>
      /// <param name="orig">Data that will be copied.</param>
      public DomainGroup(DomainGroup orig) : base()
      {
         // All three fields are strings, so assignment gives an independent copy.
         Name = orig.Name;
         Description = orig.Description;
         DistinguishedName = orig.DistinguishedName;
      }

      /// <summary>
      /// Gets the object hash code.
      /// </summary>
      /// <returns>The hash code.</returns>
      public override int GetHashCode()
      {
         // The hash is built from the same three fields that operator == compares. A null field is
         // skipped, and identical Name and Description values cancel each other under XOR.
         var __result = 0;
         if (Name != null) __result ^= Name.GetHashCode();
         if (Description != null) __result ^= Description.GetHashCode();
         if (DistinguishedName != null) __result ^= DistinguishedName.GetHashCode();
         return __result;
      }

      /// <summary>
      /// Determines whether an object has the same value as another.
      /// </summary>
      /// <param name="obj">Object to check.</param>
      /// <returns>True if identical.</returns>
      public override bool Equals(Object obj)
      {
         return ((obj != null) && ((obj as DomainGroup) != null) && (this == (DomainGroup)obj));
      }

      /// <summary>
      /// Checks whether two objects has the same value.
      /// </summary>
      /// <param name="lhs">Left hand side.</param>
      /// <param name="rhs">Right hand side.</param>
      /// <returns>True if identical.</returns>
      public static bool operator ==(DomainGroup lhs, DomainGroup rhs)
      {
         var __result = true;
         // A reference match, including null with null, returns before any field access. A single
         // null side returns false.
         if (ReferenceEquals(lhs, rhs))
            return true;
         if (ReferenceEquals(lhs, null))
            return false;
         if (ReferenceEquals(rhs, null))
            return false;
         __result = __result && lhs.Name == rhs.Name;
         __result = __result && lhs.Description == rhs.Description;
         __result = __result && lhs.DistinguishedName == rhs.DistinguishedName;
         return __result;
      }

      /// <summary>
      /// Checks whether two objects do not have the same value.
      /// </summary>
      /// <param name="lhs">Left hand side.</param>
      /// <param name="rhs">Right hand side.</param>
      /// <returns>True if not identical.</returns>
      public static bool operator !=(DomainGroup lhs, DomainGroup rhs)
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
         strBuilder.Append("DomainGroup");
         if (Name != null)
         {
            strBuilder.Append("; name=");
            strBuilder.Append(Name.ToString());
         }
         else
         {
            strBuilder.Append("; name='none'");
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
         if (DistinguishedName != null)
         {
            strBuilder.Append("; distinguished_name=");
            strBuilder.Append(DistinguishedName.ToString());
         }
         else
         {
            strBuilder.Append("; distinguished_name='none'");
         }
         return strBuilder.ToString();
      }
   }

   /// <summary>
   /// Support class for serializing and de-serializing DomainGroup.
   /// </summary>
   public static class DomainGroupMarshaller
   {
      /// <summary>
      /// Calculates the number of bytes that is needed to encode the type.
      /// </summary>
      /// <param name="value">Value to encode.</param>
      /// <returns>Size in bytes.</returns>
      public static Int32 SizeOf(DomainGroup value)
      {
         // This must stay equal to the bytes Encode writes. None of these fields have a presence
         // flag, so the size is just the sum of the three string sizes.
         return 0
            + Ixvera.Proglibs.Ipc2.StringMarshaller.SizeOf(value.Name)
            + Ixvera.Proglibs.Ipc2.StringMarshaller.SizeOf(value.Description)
            + Ixvera.Proglibs.Ipc2.StringMarshaller.SizeOf(value.DistinguishedName);
      }

      /// <summary>
      /// Encodes an instance of the type.
      /// </summary>
      /// <param name="toSend">Encoded data of the type.</param>
      /// <param name="item">The value to encode.</param>
      /// <param name="ch">The connection for which the encoding will be used.</param>
      /// <param name="brokers">A list of the brokers that has been found and setup on this device.</param>
      public static void Encode(System.IO.BinaryWriter toSend, DomainGroup item, Ixvera.Proglibs.Ipc2.ConnectionHandler ch, IInterfaceBrokers brokers)
      {
         // The wire order is Name, Description, DistinguishedName. Decode reads in that order, and
         // there are no tags to recover from a mismatch.
         Ixvera.Proglibs.Ipc2.StringMarshaller.Encode(toSend, item.Name, ch);
         Ixvera.Proglibs.Ipc2.StringMarshaller.Encode(toSend, item.Description, ch);
         Ixvera.Proglibs.Ipc2.StringMarshaller.Encode(toSend, item.DistinguishedName, ch);
      }

      /// <summary>
      /// Decodes the encoded data of the type.
      /// </summary>
      /// <param name="data">Encoded data containing the serialized type.</param>
      /// <param name="ch">The connection for which the decoding will be used.</param>
      /// <param name="brokers">A list of the brokers that has been found and setup on this device.</param>
      /// <returns>The decoded instance of the type.</returns>
      public static DomainGroup Decode(System.IO.BinaryReader data, Ixvera.Proglibs.Ipc2.ConnectionHandler ch, IInterfaceBrokers brokers)
      {
         // C# object initializers assign in the order written, so the three Decode calls consume
         // the stream in the same order Encode wrote it.
         return new DomainGroup()
         {
            Name = Ixvera.Proglibs.Ipc2.StringMarshaller.Decode(data, ch),
            Description = Ixvera.Proglibs.Ipc2.StringMarshaller.Decode(data, ch),
            DistinguishedName = Ixvera.Proglibs.Ipc2.StringMarshaller.Decode(data, ch)
         };
      }
   }
}
