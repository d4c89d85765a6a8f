/*
 * Holds the member applications that are evidence of a suite, as a plain list that callers build
 * empty or from existing rows.
 */
using System.Collections.Generic;
using System.Linq;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// A list of SoftwareSuiteAppEvidenceInfo rows.
    /// </summary>
    public class SoftwareSuiteAppEvidenceInfoCollection : List<SoftwareSuiteAppEvidenceInfo>
    {
        public SoftwareSuiteAppEvidenceInfoCollection()
        {
        }

        /// <summary>
        /// Copies the given rows into the list in their order.
        /// </summary>
        public SoftwareSuiteAppEvidenceInfoCollection(IEnumerable<SoftwareSuiteAppEvidenceInfo> items)
            : base(items)
        {
        }
    }
}
