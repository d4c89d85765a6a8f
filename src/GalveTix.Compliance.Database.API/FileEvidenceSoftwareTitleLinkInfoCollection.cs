/*
 * Holds FileEvidenceSoftwareTitleLinkInfo rows as a list, either empty or filled from a sequence.
 */
using System.Collections.Generic;
using System.Linq;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// A list of FileEvidenceSoftwareTitleLinkInfo rows.
    /// </summary>
    public class FileEvidenceSoftwareTitleLinkInfoCollection : List<FileEvidenceSoftwareTitleLinkInfo>
    {
        public FileEvidenceSoftwareTitleLinkInfoCollection()
        {
        }

        /// <summary>
        /// Copies the items in their order, so later changes to the source do not reach this list;
        /// a null sequence throws.
        /// </summary>
        public FileEvidenceSoftwareTitleLinkInfoCollection(IEnumerable<FileEvidenceSoftwareTitleLinkInfo> items)
            : base(items)
        {
        }
    }
}
