/*
 * Lists licence metrics by name through the session given to the base table.
 */
using System.Linq;
using GalveTix.Database.Xpo;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// The metrics by which licences count.
    /// </summary>
    public class SoftwareLicenseMetricInfoTable : TableBase<SoftwareLicenseMetricInfo, SoftwareLicenseMetricInfoCollection>
    {
        public SoftwareLicenseMetricInfoTable(XpoSession session)
            : base(session)
        {
        }

        public SoftwareLicenseMetricInfoCollection GetAllByName(string name)
        {
            // The match is on name alone, so metrics of different licence types that share a name
            // all come back.
            return Collect(Session.Query<SoftwareLicenseMetricInfo>().Where(r => r.Name == name));
        }
    }
}
