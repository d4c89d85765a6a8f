namespace Welrotec.Web.Data.ViewModels.Applications
{
    /// <summary>
    /// A licence of an application, in the order in which it is consumed.
    /// </summary>
    public class ApplicationLicenseConsumptionListModel
    {
        public int LicenseId { get; set; }

        public int LicensePriority { get; set; }

        public string Name { get; set; }

        public string LicenseType { get; set; }
    }
}
