/*
 * One product covered by a licence, with flags and optional target IDs for downgrade and upgrade
 * rights, ratios, and the title product it maps to.
 */
using System;
using DevExpress.Xpo;
using GalveTix.Database.API;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// A product that a licence covers, with its use rights.
    /// </summary>
    public class SoftwareLicenseProduct : DatabaseObject
    {
        [Key(true)]
        public int SoftwareLicenseProductID { get; set; }

        public bool DowngradeEnabled { get; set; }

        public bool DowngradeToEdition { get; set; }

        public int? DowngradeToEditionIDNullable { get; set; }

        public bool DowngradeToVersion { get; set; }

        public int? DowngradeToVersionIDNullable { get; set; }

        public bool InheritDowngradeFromContract { get; set; }

        public bool InheritUpgradeFromContract { get; set; }

        public bool MeasuredForCompliance { get; set; }

        public int ParentProductRatio { get; set; }

        public int ProductRatio { get; set; }

        public bool Supplementary { get; set; }

        public bool UpgradeEnabled { get; set; }

        public bool UpgradeToVersion { get; set; }

        /// <summary>
        /// Reads a missing upgrade version as 0, so 0 and null look the same here; writing always
        /// stores a value, so null can only be restored through UpgradeToVersionIDNullable.
        /// </summary>
        public int UpgradeToVersionID
        {
            get { return UpgradeToVersionIDNullable.GetValueOrDefault(); }
            set { UpgradeToVersionIDNullable = value; }
        }

        public int? UpgradeToVersionIDNullable { get; set; }

        public bool UpgradeUntil { get; set; }

        public DateTime? UpgradeUntilDateNullable { get; set; }

        public int SoftwareLicenseID { get; set; }

        /// <summary>
        /// A stored flag of its own; because SoftwareTitleProductID is a plain int, this flag, not
        /// the ID, tells whether a title product is set.
        /// </summary>
        public bool IsSoftwareTitleProductIDNull { get; set; }

        public int SoftwareTitleProductID { get; set; }
    }
}
