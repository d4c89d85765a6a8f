using System.Collections.Generic;

namespace Welrotec.Web.Data.ViewModels.Applications
{
    /// <summary>
    /// A edition of a product, or a group of editions of the same weight, in the order the edit form shows them.
    /// </summary>
    public class ApplicationEditionModel
    {
        /// <summary>
        /// A single edition (its Editions list is null).
        /// </summary>
        public ApplicationEditionModel()
        {
        }

        /// <summary>
        /// A group of editions of one weight, at the priority.
        /// </summary>
        public ApplicationEditionModel(double weight, int priority)
        {
            EditionWeight = weight;
            EditionPriority = priority;
            Editions = new List<ApplicationEditionModel>();
        }

        public int EditionID { get; set; }

        public string Name { get; set; }

        public int PublisherID { get; set; }

        public int ProductID { get; set; }

        public double EditionWeight { get; set; }

        public int EditionPriority { get; set; }

        public bool IsLocal { get; set; }

        public bool IsSelected { get; set; }

        public List<ApplicationEditionModel> Editions { get; set; }
    }
}
