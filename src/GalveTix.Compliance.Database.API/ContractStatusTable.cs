/*
 * Gives access to contract statuses only through the inherited table members, adding nothing
 * beyond taking the session.
 */
using System.Linq;
using GalveTix.Database.Xpo;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// The statuses of contracts.
    /// </summary>
    public class ContractStatusTable : TableBase<ContractStatus, ContractStatusCollection>
    {
        public ContractStatusTable(XpoSession session)
            : base(session)
        {
        }
    }
}
