using System.Linq;
using GalveTix.Database.Xpo;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// The IBM PVU limits that contracts grant.
    /// </summary>
    public class ContractUseRightIBMTable : TableBase<ContractUseRightIBM, ContractUseRightIBMCollection>
    {
        public ContractUseRightIBMTable(XpoSession session)
            : base(session)
        {
        }
    }
}
