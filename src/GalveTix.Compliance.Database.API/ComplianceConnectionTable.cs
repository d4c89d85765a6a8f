using System.Linq;
using GalveTix.Database.Xpo;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// Access to the inventory connections.
    /// </summary>
    public class ComplianceConnectionTable : TableBase<ComplianceConnection, ComplianceConnectionCollection>
    {
        public ComplianceConnectionTable(XpoSession session)
            : base(session)
        {
        }

        public ComplianceConnection GetByID(int id)
        {
            return Session.GetObjectByKey<ComplianceConnection>(id);
        }
    }
}
