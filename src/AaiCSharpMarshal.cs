/*
 * Converts the interface's message types to and from a binary stream so they can be sent between
 * processes. Each data class keeps its fields with value equality, matching hash codes, a copy
 * constructor and a readable text dump. Its static marshaller offers SizeOf, Encode and Decode,
 * which walk the fields in one fixed order. An optional member is written as a one-byte presence
 * flag, followed by the value only when the flag is true, and Decode reads the flag at the same
 * position. The remaining marshallers move their type as a single 32-bit integer. Nested values
 * are handed to the marshaller of their own type.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

using Ixvera.Proglibs;
using Ixvera.Proglibs.Ipc2;


// Generated code.
namespace Ixvera.IFace.Aai
{
    /// <summary>
    /// Wire layout is a four-byte operation result, the domain name string, a one-byte flag, and
    /// then the group list only when the flag is true. SizeOf, Encode and Decode must follow this
    /// same order or the reader falls out of step with the writer.
    /// </summary>
    public static class GetDomainGroupsResultMarshaller
    {

        /// <summary>
        /// Returns the byte count that Encode will produce, by summing the size of each part in
        /// wire order. For example, with Groups null the total is 4 for the result code, plus the
        /// string's encoded size, plus 1 for the flag.
        /// </summary>
        public static int SizeOf(GetDomainGroupsResult value)
        {
            int ret = 0;
            ret += DomainOperationResultMarshaller.SizeOf(value.ResultCode);
            ret += StringMarshaller.SizeOf(value.FullyQualifiedDomainName);
            // The flag byte is counted whether or not Groups is present, because Encode always
            // writes it. BinaryWriter writes a bool as one byte, and sizeof(bool) is 1, so the two
            // agree.
            ret += sizeof(bool);
            if (value.Groups != null) 
                ret += DomainGroupListMarshaller.SizeOf(value.Groups);
            return ret;
        }

        /// <summary>
        /// Writes the result code, then the name, then the flagged list. Only the list marshaller
        /// receives brokers; the scalar marshallers get just the connection handler.
        /// </summary>
        public static void Encode(BinaryWriter toSend, GetDomainGroupsResult item, ConnectionHandler ch, IInterfaceBrokers brokers)
        {
            DomainOperationResultMarshaller.Encode(toSend, item.ResultCode, ch);
            StringMarshaller.Encode(toSend, item.FullyQualifiedDomainName, ch);

            List<DomainGroup> l0 = item.Groups;
            // The flag goes out before the list so the decoder knows whether any list bytes
            // follow; a null list costs exactly this one byte.
            toSend.Write(l0 != null);
            if (l0 != null)
                DomainGroupListMarshaller.Encode(toSend, l0, ch, brokers);
        }

        /// <summary>
        /// Reads the parts in the same order Encode wrote them. When the flag is false, no list
        /// bytes are consumed and Groups keeps whatever value the new GetDomainGroupsResult starts
        /// with.
        /// </summary>
        public static GetDomainGroupsResult Decode(BinaryReader data, ConnectionHandler ch, IInterfaceBrokers brokers)
        {

            GetDomainGroupsResult ret = new GetDomainGroupsResult();
            ret.ResultCode = DomainOperationResultMarshaller.Decode(data, ch);
            ret.FullyQualifiedDomainName = StringMarshaller.Decode(data, ch);
            if (data.ReadBoolean())
                ret.Groups = DomainGroupListMarshaller.Decode(data, ch, brokers);

            return ret;
        }
    }

    /// <summary>
    /// Holds two strings with value semantics: two instances compare equal, and hash alike, when
    /// both strings match by content.
    /// </summary>
    public class KeyMaterial
    {

        // List and accessible by decl.
        protected string receiver_public_key = "";
        /// <summary>
        /// The setter accepts null and so replaces the "" default; GetHashCode, operator== and
        /// ToString each handle a null field explicitly.
        /// </summary>
        public string ReceiverPublicKey { get { return receiver_public_key; } set { receiver_public_key = value; } }
        protected string receiver_nonce = "";
        public string ReceiverNonce { get { return receiver_nonce; } set { receiver_nonce = value; } }
        /// <summary>
        /// Leaves both fields as "", so a fresh instance is never null-valued until a setter
        /// assigns null.
        /// </summary>
        public KeyMaterial () {}
        /// <summary>
        /// Copies the string references. .NET strings are immutable, so later assignments on either
        /// object don't show in the other. A null orig throws NullReferenceException on the first
        /// field access.
        /// </summary>
        public KeyMaterial (KeyMaterial orig)
        {
            receiver_public_key = orig.receiver_public_key;
            receiver_nonce = orig.receiver_nonce;
        }

        // Defuns from orig_defuns:
        public override int GetHashCode ()
        {
            // XORs the field hashes and skips null fields, so a null field adds 0. Objects that
            // operator== calls equal have equal fields and so get equal hashes.
            int accum = 0;
            if (receiver_public_key != null)
                accum ^= receiver_public_key.GetHashCode();
            if (receiver_nonce != null)
                accum ^= receiver_nonce.GetHashCode();
            return accum;
        }

        /// <summary>
        /// The is test fails for null and for other types, so those return false; otherwise the
        /// comparison is delegated to operator==, so Equals and == can't disagree.
        /// </summary>
        public override bool Equals(Object obj) 
        {
            return obj is KeyMaterial && 
                this == (KeyMaterial)obj;
        }

        /// <summary>
        /// Value comparison that also accepts null operands on either side.
        /// </summary>
        public static bool operator==(KeyMaterial lhs, KeyMaterial rhs) 
        { 
            bool total = true;
            // Covers the same instance and also two nulls, which are reported as equal.
            if (Object.ReferenceEquals(lhs, rhs))
                return true;
            // The casts to object force a reference comparison with null; comparing as KeyMaterial
            // would call this operator again and recurse without end.
            if (((object)lhs == null) || ((object)rhs == null))
                return false;
            // Because == binds tighter than &, this computes total & (key equal) & (nonce equal).
            // The non-short-circuit & evaluates both comparisons. String == compares content
            // ordinally, so two nulls are equal but null and "" are not.
            return total
                 & lhs.receiver_public_key == rhs.receiver_public_key
                 & lhs.receiver_nonce == rhs.receiver_nonce;
        }

        /// <summary>
        /// Defined as the negation of == so that the two operators always give opposite answers.
        /// </summary>
        public static bool operator!=(KeyMaterial lhs, KeyMaterial rhs) 
        {
            return !(lhs == rhs);
        }

        /// <summary>
        /// Lists each field by name and prints 'none' for a null field. A default instance gives
        /// "KeyMaterial; receiver_public_key=; receiver_nonce=", because empty strings print
        /// nothing after the equals sign.
        /// </summary>
        public override String ToString() {
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            sb.Append("KeyMaterial");
            if (receiver_public_key != null) {
                sb.Append("; receiver_public_key=");
                sb.Append(receiver_public_key.ToString());
            } else { sb.Append("; receiver_public_key='none'"); }
            if (receiver_nonce != null) {
                sb.Append("; receiver_nonce=");
                sb.Append(receiver_nonce.ToString());
            } else { sb.Append("; receiver_nonce='none'"); }
            return sb.ToString();
        }

    }

    /// <summary>
    /// The layout is the public key string followed by the nonce string, with no presence flags, so
    /// both strings are always written.
    /// </summary>
    public static class KeyMaterialMarshaller 
    {
        /// <summary>
        /// The total is just the two string sizes, because this type has no flag byte and no
        /// fixed-width fields.
        /// </summary>
        public static int SizeOf(KeyMaterial value)
        {
            int ret = 0;

            ret += StringMarshaller.SizeOf(value.ReceiverPublicKey);
            ret += StringMarshaller.SizeOf(value.ReceiverNonce);
            return ret;
        }

        /// <summary>
        /// This order must match Decode; swapping the two lines would silently exchange the fields
        /// on the receiving side.
        /// </summary>
        public static void Encode(BinaryWriter toSend, KeyMaterial item, ConnectionHandler ch, IInterfaceBrokers brokers)
        {
            StringMarshaller.Encode(toSend, item.ReceiverPublicKey, ch);
            StringMarshaller.Encode(toSend, item.ReceiverNonce, ch);
        }

        /// <summary>
        /// Starts from a default instance and overwrites both "" defaults with the decoded strings.
        /// </summary>
        public static KeyMaterial Decode(BinaryReader data, ConnectionHandler ch, IInterfaceBrokers brokers)
        {
            KeyMaterial ret = new KeyMaterial();
            ret.ReceiverPublicKey = StringMarshaller.Decode(data, ch);
            ret.ReceiverNonce = StringMarshaller.Decode(data, ch);
            return ret;
        }
    }

    /// <summary>
    /// Four strings compared, hashed and printed as one value; each defaults to "".
    /// </summary>
    public class ClusterInfo
    {

        // List and accessible by decl.
        protected string key = "";
        public string Key { get { return key; } set { key = value; } }
        protected string cluster_name = "";
        public string ClusterName { get { return cluster_name; } set { cluster_name = value; } }
        protected string tag = "";
        public string Tag { get { return tag; } set { tag = value; } }
        protected string sender_nonce = "";
        public string SenderNonce { get { return sender_nonce; } set { sender_nonce = value; } }
        public ClusterInfo () {}
        /// <summary>
        /// Copies the four string references; because strings are immutable, the copy behaves as an
        /// independent value.
        /// </summary>
        public ClusterInfo (ClusterInfo orig)
        {
            key = orig.key;
            cluster_name = orig.cluster_name;
            tag = orig.tag;
            sender_nonce = orig.sender_nonce;
        }

        // Defuns from orig_defuns:
        public override int GetHashCode ()
        {
            // Same XOR scheme as KeyMaterial: each non-null field contributes its string hash, and
            // null fields contribute 0.
            int accum = 0;
            if (key != null)
                accum ^= key.GetHashCode();
            if (cluster_name != null)
                accum ^= cluster_name.GetHashCode();
            if (tag != null)
                accum ^= tag.GetHashCode();
            if (sender_nonce != null)
                accum ^= sender_nonce.GetHashCode();
            return accum;
        }

        public override bool Equals(Object obj) 
        {
            return obj is ClusterInfo && 
                this == (ClusterInfo)obj;
        }

        /// <summary>
        /// Equal only when all four strings match by content; every comparison is evaluated because
        /// &amp; does not short-circuit.
        /// </summary>
        public static bool operator==(ClusterInfo lhs, ClusterInfo rhs) 
        { 
            bool total = true;
            if (Object.ReferenceEquals(lhs, rhs))
                return true;
            if (((object)lhs == null) || ((object)rhs == null))
                return false;
            return total
                 & lhs.key == rhs.key
                 & lhs.cluster_name == rhs.cluster_name
                 & lhs.tag == rhs.tag
                 & lhs.sender_nonce == rhs.sender_nonce;
        }

        public static bool operator!=(ClusterInfo lhs, ClusterInfo rhs) 
        {
            return !(lhs == rhs);
        }

        /// <summary>
        /// Prints the fields in declaration order, using 'none' for null and nothing after the
        /// equals sign for "".
        /// </summary>
        public override String ToString() {
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            sb.Append("ClusterInfo");
            if (key != null) {
                sb.Append("; key=");
                sb.Append(key.ToString());
            } else { sb.Append("; key='none'"); }
            if (cluster_name != null) {
                sb.Append("; cluster_name=");
                sb.Append(cluster_name.ToString());
            } else { sb.Append("; cluster_name='none'"); }
            if (tag != null) {
                sb.Append("; tag=");
                sb.Append(tag.ToString());
            } else { sb.Append("; tag='none'"); }
            if (sender_nonce != null) {
                sb.Append("; sender_nonce=");
                sb.Append(sender_nonce.ToString());
            } else { sb.Append("; sender_nonce='none'"); }
            return sb.ToString();
        }

    }

    /// <summary>
    /// The wire order is key, cluster name, tag and sender nonce. There are no flags, so each
    /// string is always present in the stream.
    /// </summary>
    public static class ClusterInfoMarshaller 
    {
        public static int SizeOf(ClusterInfo value)
        {
            int ret = 0;

            ret += StringMarshaller.SizeOf(value.Key);
            ret += StringMarshaller.SizeOf(value.ClusterName);
            ret += StringMarshaller.SizeOf(value.Tag);
            ret += StringMarshaller.SizeOf(value.SenderNonce);
            return ret;
        }

        public static void Encode(BinaryWriter toSend, ClusterInfo item, ConnectionHandler ch, IInterfaceBrokers brokers)
        {
            StringMarshaller.Encode(toSend, item.Key, ch);
            StringMarshaller.Encode(toSend, item.ClusterName, ch);
            StringMarshaller.Encode(toSend, item.Tag, ch);
            StringMarshaller.Encode(toSend, item.SenderNonce, ch);
        }

        /// <summary>
        /// Reads the four strings back in the order Encode wrote them; reordering either side would
        /// shift each value into the wrong field.
        /// </summary>
        public static ClusterInfo Decode(BinaryReader data, ConnectionHandler ch, IInterfaceBrokers brokers)
        {
            ClusterInfo ret = new ClusterInfo();
            ret.Key = StringMarshaller.Decode(data, ch);
            ret.ClusterName = StringMarshaller.Decode(data, ch);
            ret.Tag = StringMarshaller.Decode(data, ch);
            ret.SenderNonce = StringMarshaller.Decode(data, ch);
            return ret;
        }
    }

    /// <summary>
    /// Pairs a cluster status with an optional ClusterInfo; a missing info is represented by null.
    /// </summary>
    public class ClusterInfoResult
    {

        // List and accessible by decl.
        protected ClusterResult result;
        public ClusterResult Result { get { return result; } set { result = value; } }
        protected ClusterInfo cluster_info;
        /// <summary>
        /// The field has no initializer, so a new instance reports false until a ClusterInfo is
        /// assigned.
        /// </summary>
        public bool HasClusterInfo { get { return cluster_info != null; } }
        public ClusterInfo ClusterInfo { get { return cluster_info; } set { cluster_info = value; } }
        public ClusterInfoResult () {}
        /// <summary>
        /// Deep-copies the nested ClusterInfo through its copy constructor, so changing the copy's
        /// info does not touch the original's. A null info stays null.
        /// </summary>
        public ClusterInfoResult (ClusterInfoResult orig)
        {
            result = orig.result;
            if (orig.cluster_info == null) {
                ClusterInfo = null;
            } else {
                ClusterInfo = new ClusterInfo(orig.cluster_info);
            }
        }

        // Defuns from orig_defuns:
        public override int GetHashCode ()
        {
            int accum = 0;
            // The status is hashed unconditionally. The nested info adds its own content-based
            // hash, so value-equal nested objects give equal totals.
            accum ^= result.GetHashCode();
            if (cluster_info != null)
                accum ^= cluster_info.GetHashCode();
            return accum;
        }

        public override bool Equals(Object obj) 
        {
            return obj is ClusterInfoResult && 
                this == (ClusterInfoResult)obj;
        }

        public static bool operator==(ClusterInfoResult lhs, ClusterInfoResult rhs) 
        { 
            if (Object.ReferenceEquals(lhs, rhs))
                return true;
            if (((object)lhs == null) || ((object)rhs == null))
                return false;
            // Each comparison becomes 1 or 0, and the results are ANDed. The cluster_info
            // comparison has static type ClusterInfo, so it uses ClusterInfo's operator== and
            // compares contents. Example: equal status with different tags gives 1 & 1 & 0 = 0,
            // which is false.
            return (1
                 & (lhs.result == rhs.result ? 1 : 0)
                 & (lhs.cluster_info == rhs.cluster_info ? 1 : 0)) != 0;
        }

        public static bool operator!=(ClusterInfoResult lhs, ClusterInfoResult rhs) 
        {
            return !(lhs == rhs);
        }

        /// <summary>
        /// Nests the ClusterInfo dump inside this one, or prints 'none' when no info is set.
        /// </summary>
        public override String ToString() {
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            sb.Append("ClusterInfoResult");
            sb.Append("; result=");
            sb.Append(result.ToString());
            if (cluster_info != null) {
                sb.Append("; cluster_info=");
                sb.Append(cluster_info.ToString());
            } else { sb.Append("; cluster_info='none'"); }
            return sb.ToString();
        }

    }

    /// <summary>
    /// Layout is a four-byte status, a one-byte flag, and the ClusterInfo fields only when the flag
    /// is true.
    /// </summary>
    public static class ClusterInfoResultMarshaller 
    {
        public static int SizeOf(ClusterInfoResult value)
        {
            int ret = 0;
            // ClusterResultMarshaller.SizeOf always returns 4, so the fixed part of this message
            // is 5 bytes including the flag.
            ret += ClusterResultMarshaller.SizeOf(value.Result);
            ret += sizeof(bool);
            if (value.ClusterInfo != null) 
                ret += ClusterInfoMarshaller.SizeOf(value.ClusterInfo);
            return ret;
        }

        public static void Encode(BinaryWriter toSend, ClusterInfoResult item, ConnectionHandler ch, IInterfaceBrokers brokers)
        {
            ClusterResultMarshaller.Encode(toSend, item.Result, ch);

            ClusterInfo l0 = item.ClusterInfo;
            // Writes false for a null info and stops there, so the reader must skip the nested
            // decode.
            toSend.Write(l0 != null);
            if (l0 != null)
                ClusterInfoMarshaller.Encode(toSend, l0, ch, brokers);
        }

        public static ClusterInfoResult Decode(BinaryReader data, ConnectionHandler ch, IInterfaceBrokers brokers)
        {
            ClusterInfoResult ret = new ClusterInfoResult();
            ret.Result = ClusterResultMarshaller.Decode(data, ch);
            // A false flag leaves ClusterInfo null, so HasClusterInfo survives a round trip
            // unchanged.
            if (data.ReadBoolean())
                ret.ClusterInfo = ClusterInfoMarshaller.Decode(data, ch, brokers);
            return ret;
        }
    }

    /// <summary>
    /// Pairs a cluster status with an optional string. Unlike the string fields above, data has no
    /// initializer, so it starts null and HasData starts false.
    /// </summary>
    public class DecryptResult
    {

        // List and accessible by decl.
        protected ClusterResult result;
        public ClusterResult Result { get { return result; } set { result = value; } }
        protected string data;
        public bool HasData { get { return data != null; } }
        public string Data { get { return data; } set { data = value; } }
        public DecryptResult () {}
        /// <summary>
        /// Copies the status and the string reference; the string's immutability keeps the two
        /// objects independent.
        /// </summary>
        public DecryptResult (DecryptResult orig)
        {
            result = orig.result;
            data = orig.data;
        }

        // Defuns from orig_defuns:
        public override int GetHashCode ()
        {
            int accum = 0;
            accum ^= result.GetHashCode();
            if (data != null)
                accum ^= data.GetHashCode();
            return accum;
        }

        public override bool Equals(Object obj) 
        {
            return obj is DecryptResult && 
                this == (DecryptResult)obj;
        }

        public static bool operator==(DecryptResult lhs, DecryptResult rhs) 
        { 
            if (Object.ReferenceEquals(lhs, rhs))
                return true;
            if (((object)lhs == null) || ((object)rhs == null))
                return false;
            // Same integer-AND form as ClusterInfoResult. Two instances with the same status are
            // equal when both data strings are null, but unequal when one is null and the other is
            // "".
            return (1
                 & (lhs.result == rhs.result ? 1 : 0)
                 & (lhs.data == rhs.data ? 1 : 0)) != 0;
        }

        public static bool operator!=(DecryptResult lhs, DecryptResult rhs) 
        {
            return !(lhs == rhs);
        }

        public override String ToString() {
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            sb.Append("DecryptResult");
            sb.Append("; result=");
            sb.Append(result.ToString());
            if (data != null) {
                sb.Append("; data=");
                sb.Append(data.ToString());
            } else { sb.Append("; data='none'"); }
            return sb.ToString();
        }

    }

    /// <summary>
    /// The flag keeps null and "" apart on the wire. "" is sent as true followed by an encoded
    /// empty string, and null as false alone, so HasData matches on both ends.
    /// </summary>
    public static class DecryptResultMarshaller 
    {
        public static int SizeOf(DecryptResult value)
        {
            int ret = 0;
            ret += ClusterResultMarshaller.SizeOf(value.Result);
            ret += sizeof(bool);
            // The string's size is added only when Encode will actually write it, which keeps
            // SizeOf equal to the bytes written.
            if (value.Data != null) 
                ret += StringMarshaller.SizeOf(value.Data);
            return ret;
        }

        public static void Encode(BinaryWriter toSend, DecryptResult item, ConnectionHandler ch, IInterfaceBrokers brokers)
        {
            ClusterResultMarshaller.Encode(toSend, item.Result, ch);

            string l0 = item.Data;
            toSend.Write(l0 != null);
            if (l0 != null)
                StringMarshaller.Encode(toSend, l0, ch);
        }

        public static DecryptResult Decode(BinaryReader data, ConnectionHandler ch, IInterfaceBrokers brokers)
        {
            DecryptResult ret = new DecryptResult();
            ret.Result = ClusterResultMarshaller.Decode(data, ch);
            // Data stays null when the flag is false, so HasData reports false after decoding.
            if (data.ReadBoolean())
                ret.Data = StringMarshaller.Decode(data, ch);
            return ret;
        }
    }

    /// <summary>
    /// Five strings, each defaulting to "", plus an optional integer group id that starts null.
    /// </summary>
    public class Hotfolder
    {

        // List and accessible by decl.
        protected string name = "";
        public string Name { get { return name; } set { name = value; } }
        protected string automated_workflow_name = "";
        public string AutomatedWorkflowName { get { return automated_workflow_name; } set { automated_workflow_name = value; } }
        protected Nullable< int > restrict_to_group_id;
        /// <summary>
        /// True only once a group id has been assigned; a freshly built or decoded Hotfolder
        /// without the flag reports false.
        /// </summary>
        public bool HasRestrictToGroupId { get { return restrict_to_group_id != null; } }
        public Nullable< int > RestrictToGroupId { get { return restrict_to_group_id; } set { restrict_to_group_id = value; } }
        protected string smb_path = "";
        public string SmbPath { get { return smb_path; } set { smb_path = value; } }
        protected string webdav_path = "";
        public string WebdavPath { get { return webdav_path; } set { webdav_path = value; } }
        protected string local_path = "";
        public string LocalPath { get { return local_path; } set { local_path = value; } }
        public Hotfolder () {}
        public Hotfolder (Hotfolder orig)
        {
            name = orig.name;
            automated_workflow_name = orig.automated_workflow_name;
            // Nullable<int> is a value type, so this assignment copies the id itself rather than
            // sharing it.
            restrict_to_group_id = orig.restrict_to_group_id;
            smb_path = orig.smb_path;
            webdav_path = orig.webdav_path;
            local_path = orig.local_path;
        }

        // Defuns from orig_defuns:
        public override int GetHashCode ()
        {
            int accum = 0;
            if (name != null)
                accum ^= name.GetHashCode();
            if (automated_workflow_name != null)
                accum ^= automated_workflow_name.GetHashCode();
            // For a Nullable holding a value, GetHashCode gives the hash of the int inside; a null
            // id is skipped like a null string.
            if (restrict_to_group_id != null)
                accum ^= restrict_to_group_id.GetHashCode();
            if (smb_path != null)
                accum ^= smb_path.GetHashCode();
            if (webdav_path != null)
                accum ^= webdav_path.GetHashCode();
            if (local_path != null)
                accum ^= local_path.GetHashCode();
            return accum;
        }

        public override bool Equals(Object obj) 
        {
            return obj is Hotfolder && 
                this == (Hotfolder)obj;
        }

        public static bool operator==(Hotfolder lhs, Hotfolder rhs) 
        { 
            bool total = true;
            if (Object.ReferenceEquals(lhs, rhs))
                return true;
            if (((object)lhs == null) || ((object)rhs == null))
                return false;
            // The comparison on the Nullable field is lifted. Two null ids are equal, null against
            // 5 is unequal, and 5 against 5 is equal. Strings compare by content as in the other
            // classes.
            return total
                 & lhs.name == rhs.name
                 & lhs.automated_workflow_name == rhs.automated_workflow_name
                 & lhs.restrict_to_group_id == rhs.restrict_to_group_id
                 & lhs.smb_path == rhs.smb_path
                 & lhs.webdav_path == rhs.webdav_path
                 & lhs.local_path == rhs.local_path;
        }

        public static bool operator!=(Hotfolder lhs, Hotfolder rhs) 
        {
            return !(lhs == rhs);
        }

        public override String ToString() {
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            sb.Append("Hotfolder");
            if (name != null) {
                sb.Append("; name=");
                sb.Append(name.ToString());
            } else { sb.Append("; name='none'"); }
            if (automated_workflow_name != null) {
                sb.Append("; automated_workflow_name=");
                sb.Append(automated_workflow_name.ToString());
            } else { sb.Append("; automated_workflow_name='none'"); }
            // A set id prints as its integer, and an unset one prints as 'none'.
            if (restrict_to_group_id != null) {
                sb.Append("; restrict_to_group_id=");
                sb.Append(restrict_to_group_id.ToString());
            } else { sb.Append("; restrict_to_group_id='none'"); }
            if (smb_path != null) {
                sb.Append("; smb_path=");
                sb.Append(smb_path.ToString());
            } else { sb.Append("; smb_path='none'"); }
            if (webdav_path != null) {
                sb.Append("; webdav_path=");
                sb.Append(webdav_path.ToString());
            } else { sb.Append("; webdav_path='none'"); }
            if (local_path != null) {
                sb.Append("; local_path=");
                sb.Append(local_path.ToString());
            } else { sb.Append("; local_path='none'"); }
            return sb.ToString();
        }

    }

    /// <summary>
    /// Wire order is name, workflow name, a one-byte flag with the optional int, then the SMB,
    /// WebDAV and local path strings.
    /// </summary>
    public static class HotfolderMarshaller 
    {
        public static int SizeOf(Hotfolder value)
        {
            int ret = 0;

            ret += StringMarshaller.SizeOf(value.Name);
            ret += StringMarshaller.SizeOf(value.AutomatedWorkflowName);
            // The flag byte is always counted; the int's own size is added only when an id is set,
            // mirroring Encode.
            ret += sizeof(bool);
            if (value.RestrictToGroupId != null) 
                ret += IntMarshaller.SizeOf(value.RestrictToGroupId.Value);
            ret += StringMarshaller.SizeOf(value.SmbPath);
            ret += StringMarshaller.SizeOf(value.WebdavPath);
            ret += StringMarshaller.SizeOf(value.LocalPath);
            return ret;
        }

        public static void Encode(BinaryWriter toSend, Hotfolder item, ConnectionHandler ch, IInterfaceBrokers brokers)
        {
            StringMarshaller.Encode(toSend, item.Name, ch);
            StringMarshaller.Encode(toSend, item.AutomatedWorkflowName, ch);
            // The flag and the optional id sit between the two leading strings and the three
            // paths, so all three methods must place them at this same position.
            Nullable< int > l0 = item.RestrictToGroupId;
            toSend.Write(l0 != null);
            if (l0 != null)
                IntMarshaller.Encode(toSend, l0.Value, ch);
            StringMarshaller.Encode(toSend, item.SmbPath, ch);
            StringMarshaller.Encode(toSend, item.WebdavPath, ch);
            StringMarshaller.Encode(toSend, item.LocalPath, ch);
        }

        public static Hotfolder Decode(BinaryReader data, ConnectionHandler ch, IInterfaceBrokers brokers)
        {
            Hotfolder ret = new Hotfolder();
            ret.Name = StringMarshaller.Decode(data, ch);
            ret.AutomatedWorkflowName = StringMarshaller.Decode(data, ch);
            // Reading the flag here is required for the three path strings that follow. If the
            // flag were skipped, or the int read when absent, the paths would be decoded from the
            // wrong bytes.
            if (data.ReadBoolean())
                ret.RestrictToGroupId = IntMarshaller.Decode(data, ch);
            ret.SmbPath = StringMarshaller.Decode(data, ch);
            ret.WebdavPath = StringMarshaller.Decode(data, ch);
            ret.LocalPath = StringMarshaller.Decode(data, ch);
            return ret;
        }
    }

    /// <summary>
    /// A fixed-width type: every value travels as one 32-bit integer, cast to int on write and back
    /// on read.
    /// </summary>
    public static class AuthenticationFailureReasonMarshaller 
    {
        public static int SizeOf(AuthenticationFailureReason value)
        {
            // Matches Encode, because BinaryWriter.Write(int) always emits four little-endian
            // bytes, whatever the value.
            return 4;
        }

        public static void Encode(BinaryWriter toSend, AuthenticationFailureReason value, ConnectionHandler ch)
        {
            toSend.Write((int) value);
        }

        public static AuthenticationFailureReason Decode(BinaryReader data, ConnectionHandler ch)
        {
            // The integer is cast straight back with no check that the sender wrote a value the
            // type defines.
            return (AuthenticationFailureReason) data.ReadInt32();
        }
    }

    /// <summary>
    /// Same four-byte layout as the other fixed-width marshallers; SizeOf ignores its argument, so
    /// every value costs four bytes.
    /// </summary>
    public static class ResultMarshaller 
    {
        public static int SizeOf(Result value)
        {
            return 4;
        }

        public static void Encode(BinaryWriter toSend, Result value, ConnectionHandler ch)
        {
            toSend.Write((int) value);
        }

        public static Result Decode(BinaryReader data, ConnectionHandler ch)
        {
            // ReadInt32 throws EndOfStreamException when fewer than four bytes remain in the
            // stream.
            return (Result) data.ReadInt32();
        }
    }

    /// <summary>
    /// Four bytes per value, written with BinaryWriter.Write(int) and read with ReadInt32 in
    /// little-endian order.
    /// </summary>
    public static class PasswordCheckResultMarshaller 
    {
        public static int SizeOf(PasswordCheckResult value)
        {
            return 4;
        }

        public static void Encode(BinaryWriter toSend, PasswordCheckResult value, ConnectionHandler ch)
        {
            toSend.Write((int) value);
        }

        public static PasswordCheckResult Decode(BinaryReader data, ConnectionHandler ch)
        {
            return (PasswordCheckResult) data.ReadInt32();
        }
    }

    /// <summary>
    /// Sent as a plain 32-bit integer; the same integer the sender cast is what Decode returns.
    /// </summary>
    public static class UserMessageMarshaller 
    {
        public static int SizeOf(UserMessage value)
        {
            return 4;
        }

        public static void Encode(BinaryWriter toSend, UserMessage value, ConnectionHandler ch)
        {
            toSend.Write((int) value);
        }

        public static UserMessage Decode(BinaryReader data, ConnectionHandler ch)
        {
            return (UserMessage) data.ReadInt32();
        }
    }

    /// <summary>
    /// Fixed size of 4, so messages containing this type can add it to SizeOf without looking at
    /// the value.
    /// </summary>
    public static class PasswordComplexityErrorMarshaller 
    {
        public static int SizeOf(PasswordComplexityError value)
        {
            return 4;
        }

        public static void Encode(BinaryWriter toSend, PasswordComplexityError value, ConnectionHandler ch)
        {
            toSend.Write((int) value);
        }

        public static PasswordComplexityError Decode(BinaryReader data, ConnectionHandler ch)
        {
            return (PasswordComplexityError) data.ReadInt32();
        }
    }

    /// <summary>
    /// Written and read as one little-endian 32-bit integer, with no presence flag.
    /// </summary>
    public static class ChangePasswordFailureReasonMarshaller 
    {
        public static int SizeOf(ChangePasswordFailureReason value)
        {
            return 4;
        }

        public static void Encode(BinaryWriter toSend, ChangePasswordFailureReason value, ConnectionHandler ch)
        {
            toSend.Write((int) value);
        }

        public static ChangePasswordFailureReason Decode(BinaryReader data, ConnectionHandler ch)
        {
            return (ChangePasswordFailureReason) data.ReadInt32();
        }
    }

    /// <summary>
    /// Same cast-to-int layout; a value outside the type's declared set still round-trips as its
    /// raw integer.
    /// </summary>
    public static class EncryptionTypeMarshaller 
    {
        public static int SizeOf(EncryptionType value)
        {
            return 4;
        }

        public static void Encode(BinaryWriter toSend, EncryptionType value, ConnectionHandler ch)
        {
            toSend.Write((int) value);
        }

        public static EncryptionType Decode(BinaryReader data, ConnectionHandler ch)
        {
            return (EncryptionType) data.ReadInt32();
        }
    }

    /// <summary>
    /// Four bytes per value; SizeOf, Encode and Decode agree on that width.
    /// </summary>
    public static class PrivilegeSourceMarshaller 
    {
        public static int SizeOf(PrivilegeSource value)
        {
            return 4;
        }

        public static void Encode(BinaryWriter toSend, PrivilegeSource value, ConnectionHandler ch)
        {
            toSend.Write((int) value);
        }

        public static PrivilegeSource Decode(BinaryReader data, ConnectionHandler ch)
        {
            return (PrivilegeSource) data.ReadInt32();
        }
    }

    /// <summary>
    /// Moved as a single 32-bit integer with no extra framing.
    /// </summary>
    public static class CardStatusMarshaller 
    {
        public static int SizeOf(CardStatus value)
        {
            return 4;
        }

        public static void Encode(BinaryWriter toSend, CardStatus value, ConnectionHandler ch)
        {
            toSend.Write((int) value);
        }

        public static CardStatus Decode(BinaryReader data, ConnectionHandler ch)
        {
            return (CardStatus) data.ReadInt32();
        }
    }

    /// <summary>
    /// Same fixed four-byte encoding as the other scalar marshallers.
    /// </summary>
    public static class GroupNameMarshaller 
    {
        public static int SizeOf(GroupName value)
        {
            return 4;
        }

        public static void Encode(BinaryWriter toSend, GroupName value, ConnectionHandler ch)
        {
            toSend.Write((int) value);
        }

        public static GroupName Decode(BinaryReader data, ConnectionHandler ch)
        {
            return (GroupName) data.ReadInt32();
        }
    }

    /// <summary>
    /// Four-byte integer layout; ReadInt32 consumes exactly the bytes that Write(int) produced.
    /// </summary>
    public static class EditUserResultMarshaller 
    {
        public static int SizeOf(EditUserResult value)
        {
            return 4;
        }

        public static void Encode(BinaryWriter toSend, EditUserResult value, ConnectionHandler ch)
        {
            toSend.Write((int) value);
        }

        public static EditUserResult Decode(BinaryReader data, ConnectionHandler ch)
        {
            return (EditUserResult) data.ReadInt32();
        }
    }

    /// <summary>
    /// Carried as one 32-bit integer; SizeOf returns 4 for any value.
    /// </summary>
    public static class ValidateNetworkUsernameResultMarshaller 
    {
        public static int SizeOf(ValidateNetworkUsernameResult value)
        {
            return 4;
        }

        public static void Encode(BinaryWriter toSend, ValidateNetworkUsernameResult value, ConnectionHandler ch)
        {
            toSend.Write((int) value);
        }

        public static ValidateNetworkUsernameResult Decode(BinaryReader data, ConnectionHandler ch)
        {
            return (ValidateNetworkUsernameResult) data.ReadInt32();
        }
    }

    /// <summary>
    /// Same scalar layout: cast to int on the way out, cast back on the way in.
    /// </summary>
    public static class EditGroupMembershipResultMarshaller 
    {
        public static int SizeOf(EditGroupMembershipResult value)
        {
            return 4;
        }

        public static void Encode(BinaryWriter toSend, EditGroupMembershipResult value, ConnectionHandler ch)
        {
            toSend.Write((int) value);
        }

        public static EditGroupMembershipResult Decode(BinaryReader data, ConnectionHandler ch)
        {
            return (EditGroupMembershipResult) data.ReadInt32();
        }
    }

    /// <summary>
    /// Four bytes per value, with no flag and no length prefix.
    /// </summary>
    public static class EditGroupResultMarshaller 
    {
        public static int SizeOf(EditGroupResult value)
        {
            return 4;
        }

        public static void Encode(BinaryWriter toSend, EditGroupResult value, ConnectionHandler ch)
        {
            toSend.Write((int) value);
        }

        public static EditGroupResult Decode(BinaryReader data, ConnectionHandler ch)
        {
            return (EditGroupResult) data.ReadInt32();
        }
    }

    /// <summary>
    /// Written as one little-endian 32-bit integer and read back without validation.
    /// </summary>
    public static class DomainAuthenticationStrategyMarshaller 
    {
        public static int SizeOf(DomainAuthenticationStrategy value)
        {
            return 4;
        }

        public static void Encode(BinaryWriter toSend, DomainAuthenticationStrategy value, ConnectionHandler ch)
        {
            toSend.Write((int) value);
        }

        public static DomainAuthenticationStrategy Decode(BinaryReader data, ConnectionHandler ch)
        {
            return (DomainAuthenticationStrategy) data.ReadInt32();
        }
    }

    /// <summary>
    /// Fixed four-byte encoding matching the other result marshallers.
    /// </summary>
    public static class EditDomainResultMarshaller 
    {
        public static int SizeOf(EditDomainResult value)
        {
            return 4;
        }

        public static void Encode(BinaryWriter toSend, EditDomainResult value, ConnectionHandler ch)
        {
            toSend.Write((int) value);
        }

        public static EditDomainResult Decode(BinaryReader data, ConnectionHandler ch)
        {
            return (EditDomainResult) data.ReadInt32();
        }
    }

    /// <summary>
    /// Used by GetDomainGroupsResultMarshaller, whose SizeOf relies on this returning 4 to match
    /// the bytes Encode writes.
    /// </summary>
    public static class DomainOperationResultMarshaller 
    {
        public static int SizeOf(DomainOperationResult value)
        {
            return 4;
        }

        public static void Encode(BinaryWriter toSend, DomainOperationResult value, ConnectionHandler ch)
        {
            toSend.Write((int) value);
        }

        public static DomainOperationResult Decode(BinaryReader data, ConnectionHandler ch)
        {
            return (DomainOperationResult) data.ReadInt32();
        }
    }

    /// <summary>
    /// Used by the ClusterInfoResult and DecryptResult marshallers. Changing this width would shift
    /// the flag byte and every field that follows it in both messages.
    /// </summary>
    public static class ClusterResultMarshaller 
    {
        public static int SizeOf(ClusterResult value)
        {
            return 4;
        }

        public static void Encode(BinaryWriter toSend, ClusterResult value, ConnectionHandler ch)
        {
            toSend.Write((int) value);
        }

        public static ClusterResult Decode(BinaryReader data, ConnectionHandler ch)
        {
            return (ClusterResult) data.ReadInt32();
        }
    }

    /// <summary>
    /// Same four-byte scalar layout as ClusterResultMarshaller.
    /// </summary>
    public static class HotfolderResultMarshaller 
    {
        public static int SizeOf(HotfolderResult value)
        {
            return 4;
        }

        public static void Encode(BinaryWriter toSend, HotfolderResult value, ConnectionHandler ch)
        {
            toSend.Write((int) value);
        }

        public static HotfolderResult Decode(BinaryReader data, ConnectionHandler ch)
        {
            return (HotfolderResult) data.ReadInt32();
        }
    }

    /// <summary>
    /// Moved as one 32-bit integer; SizeOf, Encode and Decode stay consistent at four bytes.
    /// </summary>
    public static class AuthenticationModeMarshaller 
    {
        public static int SizeOf(AuthenticationMode value)
        {
            return 4;
        }

        public static void Encode(BinaryWriter toSend, AuthenticationMode value, ConnectionHandler ch)
        {
            toSend.Write((int) value);
        }

        public static AuthenticationMode Decode(BinaryReader data, ConnectionHandler ch)
        {
            return (AuthenticationMode) data.ReadInt32();
        }
    }

}
