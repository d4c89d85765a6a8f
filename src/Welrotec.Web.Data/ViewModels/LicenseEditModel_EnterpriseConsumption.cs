namespace Welrotec.Web.Data.ViewModels
{
    /// <summary>
    /// How the licence counts consumption across enterprise groups.
    /// </summary>
    public class LicenseEditModel_EnterpriseConsumption
    {
        public int AssignmentCountType { get; set; }

        public int BreachWhen { get; set; }

        public EnterpriseGroupType EnterpriseGroup { get; set; }

        public int LevelValue { get; set; }
    }
}
