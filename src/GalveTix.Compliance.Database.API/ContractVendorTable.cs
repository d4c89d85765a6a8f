/*
 * Queries the rows that link contracts to vendors, through the session handed to the base table.
 */
using System.Linq;
using GalveTix.Database.Xpo;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// The vendors related to contracts.
    /// </summary>
    public class ContractVendorTable : TableBase<ContractVendor, ContractVendorCollection>
    {
        public ContractVendorTable(XpoSession session)
            : base(session)
        {
        }

        /// <summary>
        /// Every link row of the contract, third-party or not, since the filter tests only
        /// ContractID.
        /// </summary>
        public ContractVendorCollection GetAllByContractID(int contractID)
        {
            return Collect(Session.Query<ContractVendor>().Where(r => r.ContractID == contractID));
        }
    }
}
