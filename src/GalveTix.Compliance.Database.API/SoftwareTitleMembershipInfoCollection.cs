/*
 * A plain list of the suites of which an application is a member, built empty or from existing
 * rows.
 */
using System.Collections.Generic;
using System.Linq;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// A list of SoftwareTitleMembershipInfo rows.
    /// </summary>
    public class SoftwareTitleMembershipInfoCollection : List<SoftwareTitleMembershipInfo>
    {
        public SoftwareTitleMembershipInfoCollection()
        {
        }

        /// <summary>
        /// Copies the rows in their given order.
        /// </summary>
        public SoftwareTitleMembershipInfoCollection(IEnumerable<SoftwareTitleMembershipInfo> items)
            : base(items)
        {
        }
    }
}
