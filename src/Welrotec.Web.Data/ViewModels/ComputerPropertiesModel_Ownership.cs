/*
 * Carries a computer's ownership fields for its edit form, where ComputerPropertiesModel's
 * constructor creates one; location, corporate unit and cost center each come as a group key plus
 * its path.
 */
using Welrotec.Web.Core.Models;

namespace Welrotec.Web.Data.ViewModels
{
    /// <summary>
    /// The enterprise groups and the user that a computer belongs to.
    /// </summary>
    public class ComputerPropertiesModel_Ownership : EditModelBase
    {
        public string LocationGroupExID { get; set; }

        public string LocationPath { get; set; }

        public string Region { get; set; }

        public string CorporateUnitGroupExID { get; set; }

        public string CorporateUnitPath { get; set; }

        public string CostCenterGroupExID { get; set; }

        public string CostCenterPath { get; set; }

        /// <summary>
        /// Nullable, so the computer can have no assigned user.
        /// </summary>
        public int? AssignedUserID { get; set; }

        public string AssignedUser { get; set; }
    }
}
