/*
 * Holds requests to link applications to WMI evidences, or to remove those links, as a plain list.
 */
using System.Collections.Generic;
using System.Linq;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// A list of WMIEvidenceSoftwareTitleLinkInfo rows.
    /// </summary>
    public class WMIEvidenceSoftwareTitleLinkInfoCollection : List<WMIEvidenceSoftwareTitleLinkInfo>
    {
        public WMIEvidenceSoftwareTitleLinkInfoCollection()
        {
        }

        /// <summary>
        /// Copies the items into a new list, so later changes to the source sequence leave it
        /// unchanged.
        /// </summary>
        public WMIEvidenceSoftwareTitleLinkInfoCollection(IEnumerable<WMIEvidenceSoftwareTitleLinkInfo> items)
            : base(items)
        {
        }
    }
}
