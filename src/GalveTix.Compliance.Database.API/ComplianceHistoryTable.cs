/*
 * Reads the history entries through the session. GetByID finds one entry by its generated key and
 * returns null where no entry has it.
 */
using System.Linq;
using GalveTix.Database.Xpo;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// The history of the changes to the compliance objects.
    /// </summary>
    public class ComplianceHistoryTable : TableBase<ComplianceHistory, ComplianceHistoryCollection>
    {
        public ComplianceHistoryTable(XpoSession session)
            : base(session)
        {
        }

        public ComplianceHistory GetByID(int complianceHistoryID)
        {
            return Session.Query<ComplianceHistory>().FirstOrDefault(h => h.ComplianceHistoryID == complianceHistoryID);
        }
    }
}
