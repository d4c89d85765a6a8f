using System.Collections.Generic;
using System.Linq;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// A list of SoftwareTitleAccessEvidence rows.
    /// </summary>
    public class SoftwareTitleAccessEvidenceCollection : List<SoftwareTitleAccessEvidence>
    {
        public SoftwareTitleAccessEvidenceCollection()
        {
        }

        public SoftwareTitleAccessEvidenceCollection(IEnumerable<SoftwareTitleAccessEvidence> items)
            : base(items)
        {
        }

        /// <summary>
        /// The link of the application to the evidence, or null.
        /// </summary>
        public SoftwareTitleAccessEvidence Lookup(int softwareTitleID, int accessEvidenceID)
        {
            return this.FirstOrDefault(l => l.SoftwareTitleID == softwareTitleID && l.AccessEvidenceID == accessEvidenceID);
        }
    }
}
