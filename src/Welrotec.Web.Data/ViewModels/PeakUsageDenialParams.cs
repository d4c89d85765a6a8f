using Welrotec.Web.Core.Models;

namespace Welrotec.Web.Data.ViewModels
{
    /// <summary>
    /// The query of the FNMEA peak usage and denial chart: the publishers (vendor daemons) and licence servers
    /// chosen, the one feature charted and the period.
    /// </summary>
    public class PeakUsageDenialParams
    {
        public StringKeyValueSetCollection Publisher { get; set; }

        public StringKeyValueSetCollection LicenseServer { get; set; }

        public StringKeyValueSet Feature { get; set; }

        public DateRange Period { get; set; }
    }
}
