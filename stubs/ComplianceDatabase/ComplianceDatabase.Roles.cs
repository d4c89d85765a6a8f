// Stand-in for the product's SQL Server compliance database (part of the database stand-in in
// stubs/ComplianceDatabase): the group trees and the roles.
using System;
using GalveTix.Compliance.Database.API;

namespace GalveTix.Compliance.Database.Impl.API
{
    public static partial class ComplianceDatabase
    {
        /// <summary>
        /// Whether the group is the root of its tree: its key has one part, such as <c>5.</c>.
        /// </summary>
        internal static bool IsTreeRoot(GroupEx group)
        {
            return !String.IsNullOrEmpty(group.GroupExID) && group.GroupExID.TrimEnd('.').IndexOf('.') < 0;
        }
    }
}
