using System.Collections.Generic;
using System.Linq;

namespace Welrotec.Web.Data.ViewModels
{
    /// <summary>
    /// An object (search type) that reports can be built on, with the columns it offers and its links to other
    /// objects.
    /// </summary>
    public class ReportBuilderSystemObjectModel
    {
        public ReportBuilderSystemObjectModel(int id, string name, string displayName, IEnumerable<ReportBuilderSystemFieldModel> fields, IEnumerable<ReportBuilderSystemLinkModel> links)
        {
            Id = id;
            Name = name;
            DisplayName = displayName;
            Fields = (fields ?? Enumerable.Empty<ReportBuilderSystemFieldModel>()).ToList();
            Links = (links ?? Enumerable.Empty<ReportBuilderSystemLinkModel>()).ToList();
        }

        public int Id { get; set; }

        public string Name { get; set; }

        public string DisplayName { get; set; }

        public List<ReportBuilderSystemFieldModel> Fields { get; set; }

        public List<ReportBuilderSystemLinkModel> Links { get; set; }
    }
}
