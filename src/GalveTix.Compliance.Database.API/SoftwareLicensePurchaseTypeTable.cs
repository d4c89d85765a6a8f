using System.Linq;
using GalveTix.Database.Xpo;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// The ways in which licences are purchased.
    /// </summary>
    public class SoftwareLicensePurchaseTypeTable : TableBase<SoftwareLicensePurchaseType, SoftwareLicensePurchaseTypeCollection>
    {
        public SoftwareLicensePurchaseTypeTable(XpoSession session)
            : base(session)
        {
        }
    }
}
