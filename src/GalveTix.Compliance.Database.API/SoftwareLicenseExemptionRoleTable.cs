/*
 * Lists the per-role exemption limits of one licence by querying the session given to the base
 * table and collecting the matches.
 */
using System.Linq;
using GalveTix.Database.Xpo;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// How many devices of each role licences exempt.
    /// </summary>
    public class SoftwareLicenseExemptionRoleTable : TableBase<SoftwareLicenseExemptionRole, SoftwareLicenseExemptionRoleCollection>
    {
        public SoftwareLicenseExemptionRoleTable(XpoSession session)
            : base(session)
        {
        }

        public SoftwareLicenseExemptionRoleCollection GetAllBySoftwareLicenseID(int softwareLicenseID)
        {
            // The filter is on the licence ID alone, so every role row of the licence is included,
            // whatever its limit.
            return Collect(Session.Query<SoftwareLicenseExemptionRole>().Where(r => r.SoftwareLicenseID == softwareLicenseID));
        }
    }
}
