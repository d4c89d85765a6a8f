/*
 * Gives access to SoftwareTitleVersion rows through TableBase, returning them as a
 * SoftwareTitleVersionCollection, and adds no queries of its own.
 */
using System.Linq;
using GalveTix.Database.Xpo;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// The rows of SoftwareTitleVersion.
    /// </summary>
    public class SoftwareTitleVersionTable : TableBase<SoftwareTitleVersion, SoftwareTitleVersionCollection>
    {
        public SoftwareTitleVersionTable(XpoSession session)
            : base(session)
        {
        }
    }
}
