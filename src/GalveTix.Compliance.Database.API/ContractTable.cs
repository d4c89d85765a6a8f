/*
 * Finds a contract by its ID, returning null when no row matches.
 */
using System.Collections.Generic;
using System.Linq;
using GalveTix.Database.Xpo;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// The contracts.
    /// </summary>
    public class ContractTable : TableBase<Contract>
    {
        public ContractTable(XpoSession session)
            : base(session)
        {
        }

        public Contract GetByID(int contractID)
        {
            // A query on ContractID rather than a key lookup as in
            // ComplianceSavedSearchTable.GetByID.
            return Session.Query<Contract>().FirstOrDefault(c => c.ContractID == contractID);
        }
    }
}
