namespace Welrotec.Web.Data.ViewModels
{
    /// <summary>
    /// The groups of each tree to which a role is limited.
    /// </summary>
    public class RoleOwnershipModel
    {
        public string LocationGroupExID { get; set; }

        public string LocationPath { get; set; }

        public string CorporateUnitGroupExID { get; set; }

        public string CorporateUnitPath { get; set; }

        public string CostCenterGroupExID { get; set; }

        public string CostCenterPath { get; set; }

        public string CategoryGroupExID { get; set; }

        public string CategoryPath { get; set; }
    }
}
