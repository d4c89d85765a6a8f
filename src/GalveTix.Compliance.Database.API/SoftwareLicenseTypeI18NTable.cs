using System.Collections.Generic;
using System.Linq;
using GalveTix.Database.Xpo;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// The licence types with their names in the operator's language.
    /// </summary>
    public class SoftwareLicenseTypeI18NTable : TableBase<SoftwareLicenseType, SoftwareLicenseTypeCollection>
    {
        public SoftwareLicenseTypeI18NTable(XpoSession session)
            : base(session)
        {
        }
    }
}
