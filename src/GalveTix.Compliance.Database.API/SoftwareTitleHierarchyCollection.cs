using System.Collections.Generic;
using System.Linq;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// A list of SoftwareTitleHierarchy rows.
    /// </summary>
    public class SoftwareTitleHierarchyCollection : List<SoftwareTitleHierarchy>
    {
        public SoftwareTitleHierarchyCollection()
        {
        }

        public SoftwareTitleHierarchyCollection(IEnumerable<SoftwareTitleHierarchy> items)
            : base(items)
        {
        }

        /// <summary>
        /// The link of the suite to the member, or null.
        /// </summary>
        public SoftwareTitleHierarchy Lookup(int parentSoftwareTitleID, int childSoftwareTitleID)
        {
            return this.FirstOrDefault(h => h.ParentSoftwareTitleID == parentSoftwareTitleID && h.ChildSoftwareTitleID == childSoftwareTitleID);
        }
    }
}
