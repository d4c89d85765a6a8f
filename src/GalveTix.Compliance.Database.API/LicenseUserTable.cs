using System.Linq;
using GalveTix.Database.Xpo;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// The user accounts that Oracle instances and applications know.
    /// </summary>
    public class LicenseUserTable : TableBase<LicenseUser, LicenseUserCollection>
    {
        public LicenseUserTable(XpoSession session)
            : base(session)
        {
        }

        public LicenseUser GetByID(int licenseUserID)
        {
            return Session.Query<LicenseUser>().FirstOrDefault(u => u.LicenseUserID == licenseUserID);
        }
    }
}
