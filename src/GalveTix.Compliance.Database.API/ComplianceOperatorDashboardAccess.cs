using DevExpress.Xpo;
using GalveTix.Database.API;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// Whether an operator sees the whole enterprise in the dashboard.
    /// </summary>
    public class ComplianceOperatorDashboardAccess : DatabaseObject
    {
        [Key]
        public int ComplianceOperatorID { get; set; }

        public bool HasFullAccess { get; set; }
    }
}
