/*
 * Describes a group: an optional numeric id, a name, optional custom, domain and distinguished
 * names, a description and a list of privileges. Each optional member has a Has* property that is
 * true when the member is non-null or has a value. The copy constructor, equality, hash and text
 * form all cover the same members, and the privilege list is compared item by item in order.
 */
namespace Ixvera.IFace.Aai {
  using System;
  using System.Collections.Generic;
  using System.Text;
  using Ixvera.Proglibs.Ipc2;

  public class Group {
    // type-name filled member data.
    public bool HasId { get { return this.Id.HasValue; } }
    /// <summary>
    /// A null Id means the group has no id; GroupMarshaller writes a false presence flag for it.
    /// </summary>
    public Nullable<int> Id { get; set; }
    public GroupName Name { get; set; }
    public bool HasCustomName { get { return this.CustomName != null; } }
    public string CustomName { get; set; }
    public string Description { get; set; } = "";
    public bool HasFullyQualifiedDomainName { get { return this.FullyQualifiedDomainName != null; } }
    public string FullyQualifiedDomainName { get; set; }
    public bool HasDistinguishedName { get { return this.DistinguishedName != null; } }
    public string DistinguishedName { get; set; }
    /// <summary>
    /// This starts as an empty list because GroupMarshaller.Encode asserts that the list is
    /// non-null before it writes it.
    /// </summary>
    public List<Userlogin.Privilege> Privileges { get; set; } = new List<Userlogin.Privilege>();

    // Factory Methods
    public Group() : base() {}
    public Group(Group orig) {
      this.Id = orig.Id;
      this.Name = orig.Name;
      this.CustomName = orig.CustomName;
      this.Description = orig.Description;
      this.FullyQualifiedDomainName = orig.FullyQualifiedDomainName;
      this.DistinguishedName = orig.DistinguishedName;
      // If the source list is null, the copy keeps the empty list from the initializer. Such a
      // copy then compares unequal to its source, because the == operator requires both lists to
      // be null or both to be non-null.
      if(orig.Privileges != null) {
        // The copy gets a new list holding the same items, so adding or removing privileges on one
        // group leaves the other group's list unchanged.
        this.Privileges = new List<Userlogin.Privilege> (orig.Privileges.Count);
        foreach(Userlogin.Privilege __item in orig.Privileges) {
          this.Privileges.Add(__item);
        }
      }
    }


    // Hash function
    public override int GetHashCode() {
      int __hash= 0;
      if(this.Id.HasValue) { __hash ^= this.Id.GetHashCode(); }
      __hash ^= this.Name.GetHashCode();
      if(this.CustomName != null) { __hash ^= this.CustomName.GetHashCode(); }
      if(this.Description != null) { __hash ^= this.Description.GetHashCode(); }
      if(this.FullyQualifiedDomainName != null) { __hash ^= this.FullyQualifiedDomainName.GetHashCode(); }
      if(this.DistinguishedName != null) { __hash ^= this.DistinguishedName.GetHashCode(); }
      if(this.Privileges != null) {
        // XOR does not depend on order, and equal items cancel each other out. A list [a, b]
        // hashes the same as [b, a], and [a, a] hashes the same as an empty list. Only == tells
        // these lists apart.
        foreach(object __item in this.Privileges) {
          if(__item != null) { __hash ^= __item.GetHashCode(); }
        }
      }
      return __hash;
    }

    // Equality function
    public override bool Equals(object obj) {
      return (obj is Group) ? this == (Group) obj : false;
    }

    public static bool operator ==(Group lhs, Group rhs) {
      if(System.Object.ReferenceEquals(lhs, rhs)) { return true; }
      if((((object) lhs == null)) || (((object) rhs == null))) { return false; }
      bool __tmpValue= true;

      // Comparing the Nullable values treats two missing ids as equal, and treats a missing id and
      // a present id as unequal.
      __tmpValue = (__tmpValue && (lhs.Id == rhs.Id));
      __tmpValue = (__tmpValue && (lhs.Name == rhs.Name));
      __tmpValue = (__tmpValue && (lhs.CustomName == rhs.CustomName));
      __tmpValue = (__tmpValue && (lhs.Description == rhs.Description));
      __tmpValue = (__tmpValue && (lhs.FullyQualifiedDomainName == rhs.FullyQualifiedDomainName));
      __tmpValue = (__tmpValue && (lhs.DistinguishedName == rhs.DistinguishedName));
      // A null list and an empty list count as different here, so the item-by-item loop runs only
      // when both lists exist.
      __tmpValue  = (__tmpValue && ((lhs.Privileges == null && rhs.Privileges == null) || (lhs.Privileges != null && rhs.Privileges != null)));
      if(__tmpValue && lhs.Privileges != null) {
        __tmpValue  = (__tmpValue && (lhs.Privileges.Count == rhs.Privileges.Count));
        // The loop condition includes __tmpValue, so comparison stops at the first index where the
        // privileges differ.
        for(int __i=0;__tmpValue && __i<lhs.Privileges.Count;__tmpValue  = (__tmpValue && (lhs.Privileges[__i] == rhs.Privileges[__i])), ++__i);
      }

      return __tmpValue;
    }

    public static bool operator !=(Group lhs, Group rhs) {
      return ! (lhs == rhs);
    }


    // print to string method.
    public override string ToString() {
      StringBuilder builder= new StringBuilder();
      builder.Append("Group");
      if(this.Id.HasValue) {
        builder.Append("; id="); builder.Append(this.Id.ToString());
      } else {
        builder.Append("; id='none'");
      }
      builder.Append("; name="); builder.Append(this.Name.ToString());
      if(this.CustomName != null) {
        builder.Append("; custom_name="); builder.Append(this.CustomName.ToString());
      } else {
        builder.Append("; custom_name='none'");
      }
      if(this.Description != null) {
        builder.Append("; description="); builder.Append(this.Description.ToString());
      } else {
        builder.Append("; description='none'");
      }
      if(this.FullyQualifiedDomainName != null) {
        builder.Append("; fully_qualified_domain_name="); builder.Append(this.FullyQualifiedDomainName.ToString());
      } else {
        builder.Append("; fully_qualified_domain_name='none'");
      }
      if(this.DistinguishedName != null) {
        builder.Append("; distinguished_name="); builder.Append(this.DistinguishedName.ToString());
      } else {
        builder.Append("; distinguished_name='none'");
      }
      if(this.Privileges != null) {
        // List.ToString prints the list's type name rather than its items, so the privileges
        // themselves do not appear in this text.
        builder.Append("; privileges="); builder.Append(this.Privileges.ToString());
      } else {
        builder.Append("; privileges='none'");
      }
      return builder.ToString();
    }
  }
}
