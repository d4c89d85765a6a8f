/*
 * Gives table access to the links of suites to their member applications through its base, with no
 * queries of its own.
 */
using System.Linq;
using GalveTix.Database.Xpo;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// The rows of SoftwareTitleHierarchy.
    /// </summary>
    public class SoftwareTitleHierarchyTable : TableBase<SoftwareTitleHierarchy, SoftwareTitleHierarchyCollection>
    {
        public SoftwareTitleHierarchyTable(XpoSession session)
            : base(session)
        {
        }
    }
}
