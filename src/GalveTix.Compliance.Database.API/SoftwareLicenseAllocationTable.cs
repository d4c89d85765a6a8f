/*
 * Reads and deletes licence allocations: either all of a licence's rows, or the one row that the
 * licence ID and six nullable target IDs identify together. RemoveByUniqueKey finds that row
 * through GetByUniqueKey and deletes it only if one is found.
 */
using System.Linq;
using GalveTix.Database.Xpo;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// The allocations and exemptions of licences.
    /// </summary>
    public class SoftwareLicenseAllocationTable : TableBase<SoftwareLicenseAllocation, SoftwareLicenseAllocationCollection>
    {
        public SoftwareLicenseAllocationTable(XpoSession session)
            : base(session)
        {
        }

        public SoftwareLicenseAllocationCollection GetAllBySoftwareLicenseID(int softwareLicenseID)
        {
            // Filters on the licence alone, so allocations and exemptions for any target come back
            // together.
            return Collect(Session.Query<SoftwareLicenseAllocation>().Where(r => r.SoftwareLicenseID == softwareLicenseID));
        }

        /// <summary>
        /// The allocation of the licence to what the other arguments name, or null where there is none.
        /// </summary>
        public SoftwareLicenseAllocation GetByUniqueKey(int softwareLicenseID, int? complianceComputerID, int? complianceUserID, int? databaseInstanceID, int? instanceUserID, int? accessingComputerID, int? accessingUserID)
        {
            // Every target takes part in the match, null ones included, so a null argument asks
            // for a row whose column is null rather than ignoring that column. FirstOrDefault
            // gives null when no row matches.
            return Session.Query<SoftwareLicenseAllocation>().FirstOrDefault(r => r.SoftwareLicenseID == softwareLicenseID
                && r.ComplianceComputerIDNullable == complianceComputerID && r.ComplianceUserIDNullable == complianceUserID
                && r.DatabaseInstanceIDNullable == databaseInstanceID && r.InstanceUserIDNullable == instanceUserID
                && r.AccessingComputerIDNullable == accessingComputerID && r.AccessingUserIDNullable == accessingUserID);
        }

        public void RemoveByUniqueKey(int softwareLicenseID, int? complianceComputerID, int? complianceUserID, int? databaseInstanceID, int? instanceUserID, int? accessingComputerID, int? accessingUserID)
        {
            SoftwareLicenseAllocation allocation = GetByUniqueKey(softwareLicenseID, complianceComputerID, complianceUserID, databaseInstanceID, instanceUserID, accessingComputerID, accessingUserID);
            // A missing allocation is not an error: with no matching row, nothing is deleted.
            if (allocation != null)
            {
                Session.Delete(allocation);
            }
        }
    }
}
