using System.Collections.Generic;

namespace Welrotec.Web.Data.ViewModels.Applications
{
    /// <summary>
    /// A version of a product, or a group of versions of the same weight, in the order the edit form shows them.
    /// </summary>
    public class ApplicationVersionModel
    {
        /// <summary>
        /// A single version (its Versions list is null).
        /// </summary>
        public ApplicationVersionModel()
        {
        }

        /// <summary>
        /// A group of versions of one weight, at the priority.
        /// </summary>
        public ApplicationVersionModel(double weight, int priority)
        {
            VersionWeight = weight;
            VersionPriority = priority;
            Versions = new List<ApplicationVersionModel>();
        }

        public int VersionID { get; set; }

        public string Name { get; set; }

        public int PublisherID { get; set; }

        public int ProductID { get; set; }

        public double VersionWeight { get; set; }

        public int VersionPriority { get; set; }

        public bool IsLocal { get; set; }

        public bool IsSelected { get; set; }

        public List<ApplicationVersionModel> Versions { get; set; }
    }
}
