using System.Collections.Generic;
using System.Linq;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// A list of SoftwareTitleInstallerEvidence rows.
    /// </summary>
    public class SoftwareTitleInstallerEvidenceCollection : List<SoftwareTitleInstallerEvidence>
    {
        public SoftwareTitleInstallerEvidenceCollection()
        {
        }

        public SoftwareTitleInstallerEvidenceCollection(IEnumerable<SoftwareTitleInstallerEvidence> items)
            : base(items)
        {
        }

        /// <summary>
        /// The link of the application to the evidence, or null.
        /// </summary>
        public SoftwareTitleInstallerEvidence Lookup(int softwareTitleID, int installerEvidenceID)
        {
            return this.FirstOrDefault(l => l.SoftwareTitleID == softwareTitleID && l.InstallerEvidenceID == installerEvidenceID);
        }
    }
}
