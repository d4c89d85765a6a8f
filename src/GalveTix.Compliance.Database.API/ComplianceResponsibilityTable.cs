/*
 * Gathers every responsibility row attached to one contract into the collection that the inherited
 * Collect builds.
 */
using System.Linq;
using GalveTix.Database.Xpo;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// The users responsible for objects.
    /// </summary>
    public class ComplianceResponsibilityTable : TableBase<ComplianceResponsibility, ComplianceResponsibilityCollection>
    {
        public ComplianceResponsibilityTable(XpoSession session)
            : base(session)
        {
        }

        public ComplianceResponsibilityCollection GetAllByContractID(int contractID)
        {
            // An unknown contract ID matches no rows; nothing here checks that the contract
            // exists.
            return Collect(Session.Query<ComplianceResponsibility>().Where(r => r.ContractID == contractID));
        }
    }
}
