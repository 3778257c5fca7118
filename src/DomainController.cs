/*
 * Holds a host name and port pair, with a copy constructor, value equality and a readable text
 * form. Equality and the hash code both use only Hostname and Port, so two instances that compare
 * equal also produce the same hash.
 */
namespace Ixvera.IFace.Aai {
  using System.Text;

  public class DomainController {
    // type-name filled member data.
    public string Hostname { get; set; } = "";
    public int Port { get; set; }

    // Factory Methods
    public DomainController() : base() {}
    public DomainController(DomainController orig) {
      this.Hostname = orig.Hostname;
      this.Port = orig.Port;
    }


    // Hash function
    public override int GetHashCode() {
      int __hash= 0;
      // A null Hostname contributes nothing, so the hash is just the port's hash.
      // Int32.GetHashCode returns the value itself, so Port 389 with a null host hashes to 389.
      if(this.Hostname != null) { __hash ^= this.Hostname.GetHashCode(); }
      __hash ^= this.Port.GetHashCode();
      return __hash;
    }

    // Equality function
    public override bool Equals(object obj) {
      return (obj is DomainController) ? this == (DomainController) obj : false;
    }

    public static bool operator ==(DomainController lhs, DomainController rhs) {
      bool __tmpValue= true;
      // Two nulls, or the same instance twice, count as equal here. The object casts on the next
      // line keep the null checks from calling this operator again.
      if(System.Object.ReferenceEquals(lhs, rhs)) { return true; }
      if((((object) lhs == null)) || (((object) rhs == null))) { return false; }
      __tmpValue = (__tmpValue && (lhs.Hostname == rhs.Hostname));
      __tmpValue = (__tmpValue && (lhs.Port == rhs.Port));
      return __tmpValue;
    }

    public static bool operator !=(DomainController lhs, DomainController rhs) {
      return ! (lhs == rhs);
    }


    // print to string method.
    public override string ToString() {
      StringBuilder builder= new StringBuilder();
      builder.Append("DomainController");
      if(this.Hostname != null) {
        builder.Append("; hostname="); builder.Append(this.Hostname.ToString());
      } else {
        // A null hostname is printed as 'none', so a null and an empty host can be told apart in
        // the output.
        builder.Append("; hostname='none'");
      }
      builder.Append("; port="); builder.Append(this.Port.ToString());
      return builder.ToString();
    }
  }
}
