namespace Welrotec.Web.Data.ViewModels.Users
{
    /// <summary>
    /// The enterprise groups that a user belongs to: location, corporate unit, cost center and category.
    /// </summary>
    public class UserEditModel_EnterpriseGroups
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
