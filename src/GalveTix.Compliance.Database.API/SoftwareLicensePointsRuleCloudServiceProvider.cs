/*
 * Links a points rule to one cloud service provider, one row per pair, and orders such rows by
 * provider ID so that lists of them can be sorted.
 */
using System;
using DevExpress.Xpo;
using GalveTix.Database.API;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// A cloud service provider on whose computers a points rule applies.
    /// </summary>
    public class SoftwareLicensePointsRuleCloudServiceProvider : DatabaseObject, IComparable<SoftwareLicensePointsRuleCloudServiceProvider>
    {
        public SoftwareLicensePointsRuleCloudServiceProvider()
        {
        }

        /// <summary>
        /// Leaves the key at 0 for the database to generate on insert.
        /// </summary>
        public SoftwareLicensePointsRuleCloudServiceProvider(int softwareLicensePointsRuleID, int cloudServiceProviderID)
        {
            SoftwareLicensePointsRuleID = softwareLicensePointsRuleID;
            CloudServiceProviderID = cloudServiceProviderID;
        }

        [Key(true)]
        public int SoftwareLicensePointsRuleCloudServiceProviderID { get; set; }

        public int SoftwareLicensePointsRuleID { get; set; }

        public int CloudServiceProviderID { get; set; }

        /// <summary>
        /// Orders the rows by cloud service provider.
        /// </summary>
        public int CompareTo(SoftwareLicensePointsRuleCloudServiceProvider other)
        {
            // A null other counts as smaller, so nulls sort first; otherwise only provider IDs are
            // compared, e.g. 3 against 7 gives a negative result whatever the rule IDs are.
            return other == null ? 1 : CloudServiceProviderID.CompareTo(other.CloudServiceProviderID);
        }
    }
}
