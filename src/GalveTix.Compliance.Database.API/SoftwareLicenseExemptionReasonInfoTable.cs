/*
 * Finds an exemption reason by its exact text, running a query through the session given to the
 * base table.
 */
using System.Linq;
using GalveTix.Database.Xpo;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// The reasons for which licences exempt computers and users.
    /// </summary>
    public class SoftwareLicenseExemptionReasonInfoTable : TableBase<SoftwareLicenseExemptionReasonInfo, SoftwareLicenseExemptionReasonInfoCollection>
    {
        public SoftwareLicenseExemptionReasonInfoTable(XpoSession session)
            : base(session)
        {
        }

        public SoftwareLicenseExemptionReasonInfo GetByExemptionReason(string exemptionReason)
        {
            // FirstOrDefault yields null when no reason has this text, and only the first match
            // when several share it.
            return Session.Query<SoftwareLicenseExemptionReasonInfo>().FirstOrDefault(r => r.ExemptionReason == exemptionReason);
        }
    }
}
