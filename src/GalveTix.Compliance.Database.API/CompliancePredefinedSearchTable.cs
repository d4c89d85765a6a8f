/*
 * Gives access to predefined searches only through the inherited table members, adding nothing
 * beyond taking the session.
 */
using System.Linq;
using GalveTix.Database.Xpo;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// The predefined searches.
    /// </summary>
    public class CompliancePredefinedSearchTable : TableBase<CompliancePredefinedSearch, CompliancePredefinedSearchCollection>
    {
        public CompliancePredefinedSearchTable(XpoSession session)
            : base(session)
        {
        }
    }
}
