/*
 * Holds link rows between applications and installer evidence as a plain List, adding only
 * constructors, so every List member applies to it unchanged.
 */
using System.Collections.Generic;
using System.Linq;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// A list of InstallerEvidenceSoftwareTitleLinkInfo rows.
    /// </summary>
    public class InstallerEvidenceSoftwareTitleLinkInfoCollection : List<InstallerEvidenceSoftwareTitleLinkInfo>
    {
        public InstallerEvidenceSoftwareTitleLinkInfoCollection()
        {
        }

        /// <summary>
        /// Copies the given rows in their order; a null sequence throws, as the List base does.
        /// </summary>
        public InstallerEvidenceSoftwareTitleLinkInfoCollection(IEnumerable<InstallerEvidenceSoftwareTitleLinkInfo> items)
            : base(items)
        {
        }
    }
}
