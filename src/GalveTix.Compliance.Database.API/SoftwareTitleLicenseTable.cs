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

        /// <summary>
        /// The link of the application to the licence, or null.
        /// </summary>
        public SoftwareTitleLicense GetBySoftwareTitleIDSoftwareLicenseID(int softwareTitleID, int softwareLicenseID)
        {
            return Session.Query<SoftwareTitleLicense>().FirstOrDefault(r => r.SoftwareTitleID == softwareTitleID && r.SoftwareLicenseID == softwareLicenseID);
        }
    }
}
