using System;
using System.Collections.Generic;

namespace Ixvera.IFace.Aai
{
   /// <summary>
   /// Contains lists of groups.
   /// </summary>
   public class GetDomainGroupsResult
   {
      /// <summary>
      /// The result of a call to GetDomains.
      /// </summary>
      public DomainOperationResult ResultCode { get; set; }

      /// <summary>
      /// Fully qualified domain name (for example corp.example or corp.example/Required Scanning Users).
      /// </summary>
      public String FullyQualifiedDomainName { get; set; } = "";

      /// <summary>
      /// Tells whether the groups attribute is set.
      /// </summary>
      public bool HasGroups
      {
         get { return Groups != null; }
      }

      /// <summary>
      /// List of the groups which user is part off.
      /// </summary>
      public List<DomainGroup> Groups { get; set; } = null;

      /// <summary>
      /// Default constructor.
      /// </summary>
      public GetDomainGroupsResult() : base()
      {
      }

      /// <summary>
      /// Create a deep copy.
      /// </summary>
      /// <param name="orig">Data that will be copied.</param>
      public GetDomainGroupsResult(GetDomainGroupsResult orig) : base()
      {
         ResultCode = orig.ResultCode;
         FullyQualifiedDomainName = orig.FullyQualifiedDomainName;
         // A null Groups list stays null in the copy rather than becoming an empty list, so
         // HasGroups keeps the same answer. Each item is copied with the DomainGroup copy
         // constructor, so the two lists share no elements.
         if (orig.Groups != null)
         {
            Groups = new List<DomainGroup>(orig.Groups.Count);
            foreach (var item in orig.Groups)
            {
               var tmp_Groups = new DomainGroup(item);
               Groups.Add(tmp_Groups);
            }
         }
      }

      /// <summary>
      /// Gets the object hash code.
      /// </summary>
      /// <returns>The hash code.</returns>
      public override int GetHashCode()
      {
         var __result = 0;
         __result ^= ResultCode.GetHashCode();
         if (FullyQualifiedDomainName != null) __result ^= FullyQualifiedDomainName.GetHashCode();
         if (Groups != null)
         {
            // Null items are skipped. Because XOR ignores order, reordered lists hash the same;
            // this does not break consistency with ==, which is order-sensitive.
            foreach (var item in Groups)
            {
               if (!ReferenceEquals(item, null)) __result ^= item.GetHashCode();
            }
         }
         return __result;
      }

      /// <summary>
      /// Determines whether an object has the same value as another.
      /// </summary>
      /// <param name="obj">Object to check.</param>
      /// <returns>True if identical.</returns>
      public override bool Equals(Object obj)
      {
         return ((obj != null) && ((obj as GetDomainGroupsResult) != null) && (this == (GetDomainGroupsResult)obj));
      }

      /// <summary>
      /// Checks whether two objects has the same value.
      /// </summary>
      /// <param name="lhs">Left hand side.</param>
      /// <param name="rhs">Right hand side.</param>
      /// <returns>True if identical.</returns>
      public static bool operator ==(GetDomainGroupsResult lhs, GetDomainGroupsResult rhs)
      {
         if (ReferenceEquals(lhs, rhs))
            return true;
         if (ReferenceEquals(lhs, null))
            return false;
         if (ReferenceEquals(rhs, null))
            return false;
         var __result = true;
         __result = __result && lhs.ResultCode == rhs.ResultCode;
         __result = __result && lhs.FullyQualifiedDomainName == rhs.FullyQualifiedDomainName;
         // A null list and an empty list count as different: both must be null or both non-null.
         __result = __result && ((lhs.Groups == null && rhs.Groups == null) || (lhs.Groups != null && rhs.Groups != null));
         if (__result && (lhs.Groups != null))
         {
            __result = __result && lhs.Groups.Count == rhs.Groups.Count;
            // Groups are compared position by position with DomainGroup ==, so the same groups in
            // a different order are not equal. The loop stops at the first mismatch.
            for (int idx_Groups = 0; __result && (idx_Groups < lhs.Groups.Count); idx_Groups++)
            {
               __result = __result && lhs.Groups[idx_Groups] == rhs.Groups[idx_Groups];
            }
         }
         return __result;
      }

      /// <summary>
      /// Checks whether two objects do not have the same value.
      /// </summary>
      /// <param name="lhs">Left hand side.</param>
      /// <param name="rhs">Right hand side.</param>
      /// <returns>True if not identical.</returns>
      public static bool operator !=(GetDomainGroupsResult lhs, GetDomainGroupsResult rhs)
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
         strBuilder.Append("GetDomainGroupsResult");
         strBuilder.Append("; result_code=");
         strBuilder.Append(ResultCode.ToString());
         if (FullyQualifiedDomainName != null)
         {
            strBuilder.Append("; fully_qualified_domain_name=");
            strBuilder.Append(FullyQualifiedDomainName.ToString());
         }
         else
         {
            strBuilder.Append("; fully_qualified_domain_name='none'");
         }
         if (Groups != null)
         {
            strBuilder.Append("; groups=");
            // List<T>.ToString prints the type name, not the elements, so individual groups never
            // appear in this output.
            strBuilder.Append(Groups.ToString());
         }
         else
         {
            strBuilder.Append("; groups='none'");
         }
         return strBuilder.ToString();
      }
   }
}
