/*
 * Gives table access to the links of applications to installer evidence through its base alone; it
 * declares no queries of its own.
 */
using System.Linq;
using GalveTix.Database.Xpo;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// The rows of SoftwareTitleInstallerEvidence.
    /// </summary>
    public class SoftwareTitleInstallerEvidenceTable : TableBase<SoftwareTitleInstallerEvidence, SoftwareTitleInstallerEvidenceCollection>
    {
        public SoftwareTitleInstallerEvidenceTable(XpoSession session)
            : base(session)
        {
        }
    }
}
