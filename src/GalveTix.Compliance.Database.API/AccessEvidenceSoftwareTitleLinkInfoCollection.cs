/*
 * A list of application-to-access-evidence link rows, which starts empty or is filled from a
 * sequence of rows.
 */
using System.Collections.Generic;
using System.Linq;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// A list of AccessEvidenceSoftwareTitleLinkInfo rows.
    /// </summary>
    public class AccessEvidenceSoftwareTitleLinkInfoCollection : List<AccessEvidenceSoftwareTitleLinkInfo>
    {
        public AccessEvidenceSoftwareTitleLinkInfoCollection()
        {
        }

        /// <summary>
        /// The rows are copied in the sequence's order, and a null sequence throws
        /// ArgumentNullException.
        /// </summary>
        public AccessEvidenceSoftwareTitleLinkInfoCollection(IEnumerable<AccessEvidenceSoftwareTitleLinkInfo> items)
            : base(items)
        {
        }
    }
}
