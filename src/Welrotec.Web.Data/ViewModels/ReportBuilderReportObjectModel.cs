using System.Collections.Generic;

namespace Welrotec.Web.Data.ViewModels
{
    /// <summary>
    /// An object chosen in a report, with its columns and linked child objects.
    /// </summary>
    public class ReportBuilderReportObjectModel
    {
        public ReportBuilderReportObjectModel()
        {
            Columns = new List<ReportBuilderReportFieldModel>();
            ChildObjects = new List<ReportBuilderReportObjectModel>();
        }

        public List<ReportBuilderReportFieldModel> Columns { get; set; }

        public List<ReportBuilderReportObjectModel> ChildObjects { get; set; }

        public string DisplayName { get; set; }

        public int Id { get; set; }

        public string LinkName { get; set; }

        public string Name { get; set; }
    }
}
