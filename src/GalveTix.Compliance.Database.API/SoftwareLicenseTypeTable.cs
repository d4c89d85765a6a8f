/*
 * Finds a licence type by its resource name through the session given to the base table.
 */
using System.Linq;
using GalveTix.Database.Xpo;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// The licence types.
    /// </summary>
    public class SoftwareLicenseTypeTable : TableBase<SoftwareLicenseType, SoftwareLicenseTypeCollection>
    {
        public SoftwareLicenseTypeTable(XpoSession session)
            : base(session)
        {
        }

        public SoftwareLicenseType GetByTypeResourceName(string typeResourceName)
        {
            // Returns null when no type has that resource name, and only the first match when
            // several do.
            return Session.Query<SoftwareLicenseType>().FirstOrDefault(r => r.TypeResourceName == typeResourceName);
        }
    }
}
