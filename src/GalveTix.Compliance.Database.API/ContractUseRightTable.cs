using System.Linq;
using GalveTix.Database.Xpo;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// The use rights that contracts grant.
    /// </summary>
    public class ContractUseRightTable : TableBase<ContractUseRight, ContractUseRightCollection>
    {
        public ContractUseRightTable(XpoSession session)
            : base(session)
        {
        }
    }
}
