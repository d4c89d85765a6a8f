/*
 * Holds one licence row for a list: its ID, name, publisher, version and edition, its licence type
 * ID, an optional expiry date, and counts of entitlements, consumption and availability.
 */
using System;

namespace Welrotec.Web.Data.ViewModels
{
    public class LicenseListModel
    {
        public int SoftwareLicenseID { get; set; }

        public string Name { get; set; }

        public string Publisher { get; set; }

        public string Version { get; set; }

        public string Edition { get; set; }

        public int LicenseTypeID { get; set; }

        /// <summary>
        /// Nullable, so a licence row can carry no expiry date.
        /// </summary>
        public DateTime? ExpiryDate { get; set; }

        public int Entitlements { get; set; }

        public int Consumption { get; set; }

        public int Available { get; set; }
    }
}
