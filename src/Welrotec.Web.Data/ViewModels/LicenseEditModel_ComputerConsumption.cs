namespace Welrotec.Web.Data.ViewModels
{
    /// <summary>
    /// Part of LicenseEditModel: computer consumption.
    /// </summary>
    public class LicenseEditModel_ComputerConsumption
    {
        public bool ShowArchivedComputers { get; set; }
    }
}
