/*
 * Describes a local user account: an optional id, a user name, an optional custom name and SAM id,
 * four required strings and three on/off settings. The copy constructor copies every member.
 * Equality compares all of the members, and the hash code combines all of them with XOR, so
 * instances that compare equal also hash equally.
 */
namespace Ixvera.IFace.Aai {
  using System;
  using System.Text;
  using Ixvera.Proglibs.Ipc2;

  public class LocalUser {
    // type-name filled member data.
    public bool HasId { get { return this.Id.HasValue; } }
    /// <summary>
    /// A null Id means no id is set; HasId reports this, and LocalUserMarshaller writes a presence
    /// flag for it.
    /// </summary>
    public Nullable<int> Id { get; set; }
    public Userlogin.UserName Name { get; set; }
    public bool HasCustomName { get { return this.CustomName != null; } }
    public string CustomName { get; set; }
    /// <summary>
    /// The required strings start out empty, and LocalUserMarshaller writes them without a presence
    /// flag.
    /// </summary>
    public string Password { get; set; } = "";
    public string FullName { get; set; } = "";
    public string Description { get; set; } = "";
    public string EmailAddress { get; set; } = "";
    public bool Enabled { get; set; }
    public bool UseOtp { get; set; }
    public bool NetworkEnabled { get; set; }
    public bool HasSamId { get { return this.SamId != null; } }
    /// <summary>
    /// SamId is optional: null means it is absent, and HasSamId reports whether it is set.
    /// </summary>
    public string SamId { get; set; }

    // Factory Methods
    public LocalUser() : base() {}
    public LocalUser(LocalUser orig) {
      this.Id = orig.Id;
      this.Name = orig.Name;
      this.CustomName = orig.CustomName;
      this.Password = orig.Password;
      this.FullName = orig.FullName;
      this.Description = orig.Description;
      this.EmailAddress = orig.EmailAddress;
      this.Enabled = orig.Enabled;
      this.UseOtp = orig.UseOtp;
      this.NetworkEnabled = orig.NetworkEnabled;
      this.SamId = orig.SamId;
    }


    // Hash function
    public override int GetHashCode() {
      int __hash= 0;
      if(this.Id.HasValue) { __hash ^= this.Id.GetHashCode(); }
      __hash ^= this.Name.GetHashCode();
      if(this.CustomName != null) { __hash ^= this.CustomName.GetHashCode(); }
      if(this.Password != null) { __hash ^= this.Password.GetHashCode(); }
      if(this.FullName != null) { __hash ^= this.FullName.GetHashCode(); }
      if(this.Description != null) { __hash ^= this.Description.GetHashCode(); }
      if(this.EmailAddress != null) { __hash ^= this.EmailAddress.GetHashCode(); }
      // Boolean.GetHashCode is 1 for true and 0 for false, so the three settings can cancel out.
      // Enabled=true and UseOtp=true with NetworkEnabled=false give 1^1^0 = 0, the same result as
      // all three being false.
      __hash ^= this.Enabled.GetHashCode();
      __hash ^= this.UseOtp.GetHashCode();
      __hash ^= this.NetworkEnabled.GetHashCode();
      if(this.SamId != null) { __hash ^= this.SamId.GetHashCode(); }
      return __hash;
    }

    // Equality function
    public override bool Equals(object obj) {
      return (obj is LocalUser) ? this == (LocalUser) obj : false;
    }

    public static bool operator ==(LocalUser lhs, LocalUser rhs) {
      if(System.Object.ReferenceEquals(lhs, rhs)) { return true; }
      if((((object) lhs == null)) || (((object) rhs == null))) { return false; }
      // The chain stops at the first member that differs. String == compares contents, and two
      // null optional strings count as equal.
      return ((lhs.Id == rhs.Id) && (lhs.Name == rhs.Name) && (lhs.CustomName == rhs.CustomName) && (lhs.Password == rhs.Password) && (lhs.FullName == rhs.FullName) && (lhs.Description == rhs.Description) && (lhs.EmailAddress == rhs.EmailAddress) && (lhs.Enabled == rhs.Enabled) && (lhs.UseOtp == rhs.UseOtp) && (lhs.NetworkEnabled == rhs.NetworkEnabled) && (lhs.SamId == rhs.SamId));
    }

    public static bool operator !=(LocalUser lhs, LocalUser rhs) {
      return ! (lhs == rhs);
    }


    // print to string method.
    public override string ToString() {
      StringBuilder builder= new StringBuilder();
      builder.Append("LocalUser");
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
      if(this.Password != null) {
        builder.Append("; password="); builder.Append(this.Password.ToString());
      } else {
        builder.Append("; password='none'");
      }
      if(this.FullName != null) {
        builder.Append("; full_name="); builder.Append(this.FullName.ToString());
      } else {
        builder.Append("; full_name='none'");
      }
      if(this.Description != null) {
        builder.Append("; description="); builder.Append(this.Description.ToString());
      } else {
        builder.Append("; description='none'");
      }
      if(this.EmailAddress != null) {
        builder.Append("; email_address="); builder.Append(this.EmailAddress.ToString());
      } else {
        builder.Append("; email_address='none'");
      }
      // Boolean.ToString gives "True" or "False", so the output reads, for example, ";
      // enabled=True".
      builder.Append("; enabled="); builder.Append(this.Enabled.ToString());
      builder.Append("; use_otp="); builder.Append(this.UseOtp.ToString());
      builder.Append("; network_enabled="); builder.Append(this.NetworkEnabled.ToString());
      if(this.SamId != null) {
        builder.Append("; sam_id="); builder.Append(this.SamId.ToString());
      } else {
        builder.Append("; sam_id='none'");
      }
      return builder.ToString();
    }
  }
}
