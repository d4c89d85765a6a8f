using System.Linq;
using GalveTix.Database.Xpo;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// The statuses that operators can give applications.
    /// </summary>
    public class SoftwareTitleActionInfoTable : TableBase<SoftwareTitleActionInfo, SoftwareTitleActionInfoCollection>
    {
        public SoftwareTitleActionInfoTable(XpoSession session)
            : base(session)
        {
        }
    }
}
