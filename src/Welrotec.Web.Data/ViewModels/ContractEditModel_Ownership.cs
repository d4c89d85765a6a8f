namespace Welrotec.Web.Data.ViewModels
{
    /// <summary>
    /// The location, corporate unit and cost center that own a contract, as its edit page shows them.
    /// </summary>
    public class ContractEditModel_Ownership
    {
        public string LocationGroupExID { get; set; }

        public string LocationPath { get; set; }

        public string CorporateUnitGroupExID { get; set; }

        public string CorporateUnitPath { get; set; }

        public string CostCenterGroupExID { get; set; }

        public string CostCenterPath { get; set; }
    }
}
