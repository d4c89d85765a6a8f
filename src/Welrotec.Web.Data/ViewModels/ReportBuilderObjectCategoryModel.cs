using System.Collections.Generic;
using System.Linq;

namespace Welrotec.Web.Data.ViewModels
{
    /// <summary>
    /// A category of the objects that a report can be built on, with those objects.
    /// </summary>
    public class ReportBuilderObjectCategoryModel
    {
        public ReportBuilderObjectCategoryModel(int id, string name, string displayName, IEnumerable<ReportBuilderSystemObjectModel> availableObjects)
        {
            Id = id;
            Name = name;
            DisplayName = displayName;
            AvailableObjects = (availableObjects ?? Enumerable.Empty<ReportBuilderSystemObjectModel>()).ToList();
        }

        public int Id { get; set; }

        public string Name { get; set; }

        public string DisplayName { get; set; }

        public List<ReportBuilderSystemObjectModel> AvailableObjects { get; set; }
    }
}
