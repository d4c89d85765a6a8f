/*
 * Looks up compliance operators through the inherited session, either by integer ID or by login,
 * each returning the first matching row or null.
 */
using System.Linq;
using GalveTix.Database.Xpo;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// The operators.
    /// </summary>
    public class ComplianceOperatorTable : TableBase<ComplianceOperator>
    {
        public ComplianceOperatorTable(XpoSession session)
            : base(session)
        {
        }

        public ComplianceOperator GetByID(int complianceOperatorID)
        {
            // Filters on ComplianceOperatorID rather than using a key lookup; with no match,
            // FirstOrDefault yields null.
            return Session.Query<ComplianceOperator>().FirstOrDefault(o => o.ComplianceOperatorID == complianceOperatorID);
        }

        public ComplianceOperator GetByOperatorLogin(string operatorLogin)
        {
            return Session.Query<ComplianceOperator>().FirstOrDefault(o => o.OperatorLogin == operatorLogin);
        }
    }
}
