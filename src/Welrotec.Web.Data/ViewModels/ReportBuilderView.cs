using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace Welrotec.Web.Data.ViewModels
{
    /// <summary>
    /// A report as the report builder edits it: its name, folder, access, chosen objects with their columns, and
    /// filter.
    /// </summary>
    public class ReportBuilderView
    {
        public ReportBuilderView()
        {
            IsNew = true;
            SessionUid = Guid.NewGuid();
            SelectedObjects = new List<ReportBuilderReportObjectModel>();
            System = new ReportBuilderSystemModel();
        }

        [Key]
        public int Id { get; set; }

        public bool IsNew { get; set; }

        /// <summary>
        /// Names this editing of the report, for the snapshots of its preview.
        /// </summary>
        public Guid SessionUid { get; set; }

        public string Name { get; set; }

        public string Description { get; set; }

        public int? FolderID { get; set; }

        public SavedViewAccess Access { get; set; }

        public List<ReportBuilderReportObjectModel> SelectedObjects { get; set; }

        public string FilterExpression { get; set; }

        public string SavedSearchFilter { get; set; }

        public string SavedSearchLink { get; set; }

        public string ViewUrl { get; set; }

        /// <summary>
        /// What the report builder offers to build the report on.
        /// </summary>
        public ReportBuilderSystemModel System { get; set; }
    }
}
