/*
 * One product of a software licence as its edit form shows it: the current title, the upgrade and
 * downgrade targets, and the contracts each right may be inherited from. Each chosen target ID
 * (DowngradeToEditionID, DowngradeToVersionID, UpgradeToVersionID) comes with a StringWithKey<int>
 * list of the choices it is picked from, keyed by int.
 */
using System;
using Welrotec.Web.Core.Models;

namespace Welrotec.Web.Data.ViewModels
{
    public class SoftwareLicenseProductEditModel
    {
        public int CurrentSoftwareTitleID { get; set; }

        public int DowngradeEnabled { get; set; }

        public int DowngradeToEditionID { get; set; }

        public StringWithKey<int> DowngradeToEditionList { get; set; }

        public int DowngradeToVersionID { get; set; }

        public StringWithKey<int> DowngradeToVersionList { get; set; }

        public bool InheritDowngradeFromContract { get; set; }

        /// <summary>
        /// The contract that the downgrade right is inherited from; null when there is none.
        /// </summary>
        public int? InheritDowngradeFromContractID { get; set; }

        public string InheritDowngradeFromContractName { get; set; }

        public bool InheritUpgradeFromContract { get; set; }

        public int? InheritUpgradeFromContractID { get; set; }

        public string InheritUpgradeFromContractName { get; set; }

        public int SoftwareTitleProductID { get; set; }

        public int UpgradeEnabled { get; set; }

        public int UpgradeToVersionID { get; set; }

        public StringWithKey<int> UpgradeToVersionList { get; set; }

        public DateTime? UpgradeUntilDate { get; set; }
    }
}
