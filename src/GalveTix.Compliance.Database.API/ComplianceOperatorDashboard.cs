using System;
using DevExpress.Xpo;
using GalveTix.Database.API;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// An operator's dashboard: the template it was made from, that template's version then, and whether the operator has changed it since.
    /// </summary>
    public class ComplianceOperatorDashboard : DatabaseObject
    {
        [Key(true)]
        public int ComplianceOperatorDashboardID { get; set; }

        public int ComplianceOperatorID { get; set; }

        public int? DashboardTemplateIDNullable { get; set; }

        /// <summary>
        /// The template the dashboard was made from (the column DashboardTemplateIDNullable; 0 where none).
        /// </summary>
        [NonPersistent]
        public int DashboardTemplateID
        {
            get { return DashboardTemplateIDNullable ?? 0; }
            set { DashboardTemplateIDNullable = value; }
        }

        public int Version { get; set; }

        public bool IsModified { get; set; }
    }
}
