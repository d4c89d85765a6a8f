/*
 * Finds a search type by its exact TypeName, returning the first match or null.
 */
using System.Linq;
using GalveTix.Database.Xpo;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// The rows of ComplianceSearchType.
    /// </summary>
    public class ComplianceSearchTypeTable : TableBase<ComplianceSearchType, ComplianceSearchTypeCollection>
    {
        public ComplianceSearchTypeTable(XpoSession session)
            : base(session)
        {
        }

        public ComplianceSearchType GetByTypeName(string typeName)
        {
            // If several types share a name, no ordering fixes which one comes back.
            return Session.Query<ComplianceSearchType>().FirstOrDefault(r => r.TypeName == typeName);
        }
    }
}
