/*
 * The changes to one product of a software licence: the titles added, the upgrade and downgrade
 * settings and whether each is inherited from a contract, the ratios, and flags for compliance
 * measuring, the primary application and the use-rights override. SoftwareTitleProductID names the
 * product that the changes apply to.
 */
using System;

namespace Welrotec.Web.Data.ViewModels
{
    public class SoftwareLicenseProductChangesModel
    {
        public int[] AddedSoftwareTitleIDs { get; set; }

        public int DowngradeEnabled { get; set; }

        public int DowngradeToEditionID { get; set; }

        public int DowngradeToVersionID { get; set; }

        public bool InheritDowngradeFromContract { get; set; }

        public bool InheritUpgradeFromContract { get; set; }

        public bool MeasuredForCompliance { get; set; }

        public int ParentProductRatio { get; set; }

        public bool PrimaryApp { get; set; }

        public int ProductRatio { get; set; }

        public int SoftwareTitleProductID { get; set; }

        public int UpgradeEnabled { get; set; }

        public int? UpgradeEnabledSelection { get; set; }

        public int UpgradeToVersionID { get; set; }

        public DateTime? UpgradeUntilDate { get; set; }

        public bool OverrideUseRights { get; set; }
    }
}
