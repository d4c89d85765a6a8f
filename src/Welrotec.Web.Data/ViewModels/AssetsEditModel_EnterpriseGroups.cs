namespace Welrotec.Web.Data.ViewModels
{
    /// <summary>
    /// The enterprise groups and the user that an asset is assigned to.
    /// </summary>
    public class AssetsEditModel_EnterpriseGroups
    {
        public string CorporateUnitGroupExID { get; set; }

        public string CorporateUnitPath { get; set; }

        public string CostCenterGroupExID { get; set; }

        public string CostCenterPath { get; set; }

        public string LocationGroupExID { get; set; }

        public string LocationPath { get; set; }

        public string Manager { get; set; }

        public int? AssignedId { get; set; }

        public string Assigned { get; set; }
    }
}
