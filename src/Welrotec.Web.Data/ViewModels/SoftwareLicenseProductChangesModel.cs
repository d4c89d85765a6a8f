using System;

namespace Welrotec.Web.Data.ViewModels
{
    public class SoftwareLicenseProductChangesModel
    {
        public string AddedSoftwareTitleIDs { get; set; }

        public bool DowngradeEnabled { get; set; }

        public int DowngradeToEditionID { get; set; }

        public int DowngradeToVersionID { get; set; }

        public bool InheritDowngradeFromContract { get; set; }

        public bool InheritUpgradeFromContract { get; set; }

        public string MeasuredForCompliance { get; set; }

        public string ParentProductRatio { get; set; }

        public bool PrimaryApp { get; set; }

        public string ProductRatio { get; set; }

        public int SoftwareTitleProductID { get; set; }

        public bool UpgradeEnabled { get; set; }

        public string UpgradeEnabledSelection { get; set; }

        public int UpgradeToVersionID { get; set; }

        public DateTime? UpgradeUntilDate { get; set; }
    }
}
