namespace Welrotec.Web.Logic.Services.FNMEA
{
    /// <summary>
    /// A vendor daemon and its publisher (none where the page gave only the daemon), as sent to the FNMEA data server.
    /// </summary>
    public class PublisherVendorDaemon
    {
        public string Publisher { get; set; }

        public string Vendor { get; set; }
    }
}
