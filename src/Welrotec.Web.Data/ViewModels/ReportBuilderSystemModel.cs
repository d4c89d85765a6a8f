using System.Collections.Generic;
using System.Linq;
using Welrotec.Web.Core.Models;

namespace Welrotec.Web.Data.ViewModels
{
    /// <summary>
    /// What the report builder offers to build a report on: the categories of the system's objects.
    /// </summary>
    public class ReportBuilderSystemModel
    {
        public ReportBuilderSystemModel()
        {
            AvailableObjectCategories = new List<ReportBuilderObjectCategoryModel>();
        }

        public List<ReportBuilderObjectCategoryModel> AvailableObjectCategories { get; set; }

        /// <summary>
        /// The names of the objects of all categories, each with its display name, for a drop-down.
        /// </summary>
        public StringWithKey<string> AvailableSystemObjectNames
        {
            get
            {
                return new StringWithKey<string>(null, AvailableObjectCategories
                    .SelectMany(category => category.AvailableObjects)
                    .GroupBy(obj => obj.Name)
                    .Select(group => new KeyValuePair<string, string>(group.Key, group.First().DisplayName)));
            }
        }
    }
}
