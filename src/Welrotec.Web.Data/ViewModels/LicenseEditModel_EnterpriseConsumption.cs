namespace Welrotec.Web.Data.ViewModels
{
    /// <summary>
    /// Part of LicenseEditModel: enterprise consumption.
    /// </summary>
    public class LicenseEditModel_EnterpriseConsumption
    {
        public int AssignmentCountType { get; set; }

        public int BreachWhen { get; set; }

        public EnterpriseGroupType EnterpriseGroup { get; set; }

        public int LevelValue { get; set; }
    }
}
