using System;
using DevExpress.Xpo;
using GalveTix.Database.API;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// A dashboard template: a named set of widgets that operators' dashboards are made from.
    /// </summary>
    public class DashboardTemplate : DatabaseObject
    {
        [Key(true)]
        public int DashboardTemplateID { get; set; }

        public Guid DashboardTemplateUid { get; set; }

        public string DefaultName { get; set; }

        public string NameResourceName { get; set; }

        public int Version { get; set; }
    }
}
