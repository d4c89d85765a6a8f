using System.Linq;
using GalveTix.Database.Xpo;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// The types of contracts, as their view lists them.
    /// </summary>
    public class ContractTypeInfoTable : TableBase<ContractTypeInfo, ContractTypeInfoCollection>
    {
        public ContractTypeInfoTable(XpoSession session)
            : base(session)
        {
        }
    }
}
