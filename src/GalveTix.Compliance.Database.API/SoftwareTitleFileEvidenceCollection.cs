using System.Collections.Generic;
using System.Linq;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// A list of SoftwareTitleFileEvidence rows.
    /// </summary>
    public class SoftwareTitleFileEvidenceCollection : List<SoftwareTitleFileEvidence>
    {
        public SoftwareTitleFileEvidenceCollection()
        {
        }

        public SoftwareTitleFileEvidenceCollection(IEnumerable<SoftwareTitleFileEvidence> items)
            : base(items)
        {
        }

        /// <summary>
        /// The link of the application to the evidence, or null.
        /// </summary>
        public SoftwareTitleFileEvidence Lookup(int softwareTitleID, int fileEvidenceID)
        {
            return this.FirstOrDefault(l => l.SoftwareTitleID == softwareTitleID && l.FileEvidenceID == fileEvidenceID);
        }
    }
}
