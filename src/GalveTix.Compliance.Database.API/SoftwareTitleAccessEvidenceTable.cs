/*
 * Gives table access to the links of applications to access evidence through its base, with no
 * queries of its own.
 */
using GalveTix.Database.Xpo;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// The rows of SoftwareTitleAccessEvidence.
    /// </summary>
    public class SoftwareTitleAccessEvidenceTable : TableBase<SoftwareTitleAccessEvidence, SoftwareTitleAccessEvidenceCollection>
    {
        public SoftwareTitleAccessEvidenceTable(XpoSession session)
            : base(session)
        {
        }
    }
}
