namespace Welrotec.Web.Data.ViewModels
{
    /// <summary>
    /// Who owns the licence: its location, corporate unit, cost center and manager.
    /// </summary>
    public class LicenseEditModel_Ownership
    {
        public string CorporateUnitGroupExID { get; set; }

        public string CorporateUnitPath { get; set; }

        public string CostCenterGroupExID { get; set; }

        public string CostCenterPath { get; set; }

        public string LocationGroupExID { get; set; }

        public string LocationPath { get; set; }

        public string ManagerName { get; set; }

        public int? ManagerUserID { get; set; }
    }
}
