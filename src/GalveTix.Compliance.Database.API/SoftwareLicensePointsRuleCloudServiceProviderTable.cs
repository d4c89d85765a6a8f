/*
 * Reads, deletes and replaces the cloud service provider rows of a points rule, filtering on the
 * rule ID.
 */
using System.Linq;
using GalveTix.Database.Xpo;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// The cloud service providers on whose computers points rules apply.
    /// </summary>
    public class SoftwareLicensePointsRuleCloudServiceProviderTable : TableBase<SoftwareLicensePointsRuleCloudServiceProvider, SoftwareLicensePointsRuleCloudServiceProviderCollection>
    {
        public SoftwareLicensePointsRuleCloudServiceProviderTable(XpoSession session)
            : base(session)
        {
        }

        public SoftwareLicensePointsRuleCloudServiceProviderCollection GetAllBySoftwareLicensePointsRuleID(int softwareLicensePointsRuleID)
        {
            return Collect(Session.Query<SoftwareLicensePointsRuleCloudServiceProvider>().Where(r => r.SoftwareLicensePointsRuleID == softwareLicensePointsRuleID));
        }

        public void RemoveAllBySoftwareLicensePointsRuleID(int softwareLicensePointsRuleID)
        {
            Remove(Session.Query<SoftwareLicensePointsRuleCloudServiceProvider>().Where(r => r.SoftwareLicensePointsRuleID == softwareLicensePointsRuleID));
        }

        /// <summary>
        /// Makes the rows the rule's only cloud service providers.
        /// </summary>
        public void ReplaceSubsetBySoftwareLicensePointsRuleID(int softwareLicensePointsRuleID, SoftwareLicensePointsRuleCloudServiceProviderCollection rows)
        {
            // Removing first clears every existing row of the rule, so after the save only the
            // given rows remain; saving first would let the removal delete the new rows too
            // wherever they carry this rule ID.
            RemoveAllBySoftwareLicensePointsRuleID(softwareLicensePointsRuleID);
            // The rows are saved as given, and their rule ID is not set from the argument here, so
            // the caller must fill it in.
            SaveAll(rows);
        }
    }
}
