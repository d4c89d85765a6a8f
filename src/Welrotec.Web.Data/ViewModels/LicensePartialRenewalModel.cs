/*
 * Carries the state of a partial renewal of one licence. It names the licence, and the existing or
 * new licence that its purchases move to. It says whether maintenance may expire on either licence
 * and how many maintenance purchases expire. It lists the expiry grid rows and licence IDs the
 * renewal affects, and the purchases themselves.
 */
using System.Collections.Generic;

namespace Welrotec.Web.Data.ViewModels
{
    public class LicensePartialRenewalModel
    {
        public bool AllowMaintenanceToExpireOnFromLicense { get; set; }

        public bool AllowMaintenanceToExpireOnToLicense { get; set; }

        public int ExpiringMaintenanceCount { get; set; }

        public string LicenseName { get; set; }

        public int SoftwareLicenseId { get; set; }

        public string TransferToExistingLicenseName { get; set; }

        public int TransferToLicenseId { get; set; }

        public string TransferToNewLicenseName { get; set; }

        public List<string> AffectedExpiryGridKeysAfterRenewal { get; set; }

        public int[] AffectedSoftwareLicenseIdsAfterRenewal { get; set; }

        /// <summary>
        /// Starts as an empty list, so purchases can be added to a new model without a null check.
        /// </summary>
        public IList<LicensePartialRenewalPurchaseListModel> Purchases { get; set; } = new List<LicensePartialRenewalPurchaseListModel>();
    }
}
