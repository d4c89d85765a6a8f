namespace Welrotec.Web.Data.ViewModels
{
    /// <summary>
    /// How many devices of one role a licence exempts.
    /// </summary>
    public class LicenseExemptionByDeviceRole
    {
        public int ComplianceComputerRoleID { get; set; }

        public string DefaultValue { get; set; }

        public ExemptionLimitOption ExemptionLimitOptions { get; set; }

        public int LicenseExemptionRoleID { get; set; }

        public string ManageLicenses { get; set; }

        public int ExemptionLimit { get; set; }

        public bool Selected { get; set; }
    }
}
