namespace Welrotec.Web.Logic.Services.FNMEA
{
    /// <summary>
    /// A licence server and the vendor daemon it serves, as sent to the FNMEA data server.
    /// </summary>
    public class VendorDaemonLicenseServer
    {
        public string LicenseServer { get; set; }

        public string Vendor { get; set; }
    }
}
