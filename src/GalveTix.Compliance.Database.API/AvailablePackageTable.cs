using System.Linq;
using GalveTix.Database.Xpo;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// The packages of the inventory beacon and agent that can be deployed.
    /// </summary>
    public class AvailablePackageTable : TableBase<AvailablePackage, AvailablePackageCollection>
    {
        public AvailablePackageTable(XpoSession session)
            : base(session)
        {
        }
    }
}
