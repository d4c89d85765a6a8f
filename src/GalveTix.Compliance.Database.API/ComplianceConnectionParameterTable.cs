/*
 * Deletes the parameters of an inventory connection by name, handing the matching rows to the base
 * class's Remove.
 */
using System.Linq;
using GalveTix.Database.Xpo;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// Access to the parameters of the inventory connections.
    /// </summary>
    public class ComplianceConnectionParameterTable : TableBase<ComplianceConnectionParameter, ComplianceConnectionParameterCollection>
    {
        public ComplianceConnectionParameterTable(XpoSession session)
            : base(session)
        {
        }

        public void RemoveByComplianceConnectionIDName(int complianceConnectionID, string name)
        {
            // Both the connection and the name must match, so a parameter of the same name on
            // another connection stays. Every row of the pair matches.
            Remove(Session.Query<ComplianceConnectionParameter>().Where(r => r.ComplianceConnectionID == complianceConnectionID && r.Name == name));
        }
    }
}
