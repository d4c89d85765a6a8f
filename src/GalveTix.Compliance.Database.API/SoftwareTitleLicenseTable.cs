using System.Linq;
using GalveTix.Database.Xpo;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// The applications that licences cover.
    /// </summary>
    public class SoftwareTitleLicenseTable : TableBase<SoftwareTitleLicense, SoftwareTitleLicenseCollection>
    {
        public SoftwareTitleLicenseTable(XpoSession session)
            : base(session)
        {
        }

        public SoftwareTitleLicenseCollection GetAllBySoftwareLicenseID(int softwareLicenseID)
        {
            return Collect(Session.Query<SoftwareTitleLicense>().Where(r => r.SoftwareLicenseID == softwareLicenseID));
        }
    }
}
