using System;
using Welrotec.Web.Core.Models;

namespace Welrotec.Web.Data.ViewModels.Purchases
{
    /// <summary>
    /// Part of EntitlementTransactionBuilderModel: the maintenance to set on the licence.
    /// </summary>
    public class EntitlementTransactionBuilderModel_Maintenance
    {
        /// <summary>
        /// How the maintenance is set (GalveTix.Compliance.Database.API.MaintenanceType).
        /// </summary>
        public int MaintenanceTypeList { get; set; }

        public DateTime? ExpiryDate { get; set; }

        /// <summary>
        /// The titles that the licences' upgrade rights reach.
        /// </summary>
        public StringWithKey<int> LicenseVersions { get; set; }
    }
}
