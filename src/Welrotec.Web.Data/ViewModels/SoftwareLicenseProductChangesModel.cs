using System;

namespace Welrotec.Web.Data.ViewModels
{
    public class SoftwareLicenseProductChangesModel
    {
        public string AddedSoftwareTitleIDs { get; set; }

        public int DowngradeEnabled { get; set; }

        public int DowngradeToEditionID { get; set; }

        public int DowngradeToVersionID { get; set; }

        public bool InheritDowngradeFromContract { get; set; }

        public bool InheritUpgradeFromContract { get; set; }

        public bool MeasuredForCompliance { get; set; }

        public int ParentProductRatio { get; set; }

        public bool PrimaryApp { get; set; }

        public int ProductRatio { get; set; }

        public bool SoftwareTitleProductID { get; set; }

        public bool UpgradeEnabled { get; set; }

        public string UpgradeEnabledSelection { get; set; }

        public int UpgradeToVersionID { get; set; }

        public int? UpgradeUntilDate { get; set; }
    }
}
