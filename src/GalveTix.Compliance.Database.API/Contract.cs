/*
 * Maps one contract row: identity, vendor and type links, lifecycle dates, values and rates,
 * licensing rules and audit stamps. Several values come as a nullable stored property paired with
 * a non-nullable wrapper, plus an Is...Null flag that reports and clears the null.
 * StartDateNullable and EndDateNullable are plain aliases of StartDate and EndDate. Callers can
 * use whichever naming they expect without the values drifting apart.
 */
using System;
using DevExpress.Xpo;
using GalveTix.Database.API;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// A contract with a vendor.
    /// </summary>
    public class Contract : DatabaseObject
    {
        /// <summary>
        /// Key(true) lets XPO generate the ID when a new contract is stored.
        /// </summary>
        [Key(true)]
        public int ContractID { get; set; }

        public string ContractNo { get; set; }

        public string ContractName { get; set; }

        public int? VendorID { get; set; }

        public int ContractTypeID { get; set; }

        public int? ContractStatusID { get; set; }

        public int? MasterContractID { get; set; }

        public int? PreviousContractID { get; set; }

        public DateTime? StartDate { get; set; }

        public DateTime? RenewalDate { get; set; }

        public DateTime? PreExpiryDate { get; set; }

        /// <summary>
        /// Stored independently of EndDate; nothing in this class keeps the two consistent.
        /// </summary>
        public bool NeverExpires { get; set; }

        /// <summary>
        /// The day the contract ends, or null where it has no end.
        /// </summary>
        public DateTime? EndDate { get; set; }

        public string Comments { get; set; }

        public int? InitialPlatformQuantity { get; set; }

        public string LocationID { get; set; }

        public string BusinessUnitID { get; set; }

        public string CostCenterID { get; set; }

        public string CategoryID { get; set; }

        public int? MSSelectSystemLevelIDNullable { get; set; }

        public int? MSSelectServerLevelIDNullable { get; set; }

        public int? MSSelectApplicationLevelIDNullable { get; set; }

        /// <summary>
        /// Each nullable value has its own nullable rate ID beside it, for example
        /// TotalValueRateIDNullable for TotalValueNullable.
        /// </summary>
        public decimal? TotalValueNullable { get; set; }

        public int? TotalValueRateIDNullable { get; set; }

        public decimal? MonthlyValueNullable { get; set; }

        public int? MonthlyValueRateIDNullable { get; set; }

        public bool LicenseUpgradeEnabled { get; set; }

        public bool LicenseUpgradeToVersion { get; set; }

        public bool LicenseUpgradeUntilContractExpiry { get; set; }

        public bool LicenseDowngradeEnabled { get; set; }

        public bool LicenseDowngradeToEdition { get; set; }

        public bool LicenseDowngradeToVersion { get; set; }

        public bool GrantSecondUseToLicense { get; set; }

        public bool SecondUsageWorkLaptop { get; set; }

        public bool SecondUsageAtHome { get; set; }

        public bool GrantLimitPointsToLicense { get; set; }

        public bool LimitUserDevices { get; set; }

        public int? NumberOfDevicesAllowedPerUser { get; set; }

        public bool LimitDeviceInstallation { get; set; }

        public int? NumberOfApplicationInstallsAllowedPerLicensePoint { get; set; }

        public bool GrantVirtualInstallsToLicense { get; set; }

        public bool UseHostProcessorInformation { get; set; }

        public bool CoverInstallsOnVirtualMachines { get; set; }

        public bool LimitNumberOfVirtualInstalls { get; set; }

        public int? NumberOfAllowedVirtualInstalls { get; set; }

        public bool LimitVirtualInstallsIncludesHost { get; set; }

        public bool LicenseMobilityEnabled { get; set; }

        public bool LicenseConsumptionEnabled { get; set; }

        public bool ProcessorLimitsEnabled { get; set; }

        public string CreationUser { get; set; }

        /// <summary>
        /// Non-nullable, so an unset CreationDate holds default(DateTime) rather than null.
        /// </summary>
        public DateTime CreationDate { get; set; }

        public string UpdatedUser { get; set; }

        public DateTime UpdatedDate { get; set; }

        public int PurchaseProgramID
        {
            // GetValueOrDefault turns a missing program into 0, so 0 cannot be told apart from
            // null here; use IsPurchaseProgramIDNull for that.
            get { return PurchaseProgramIDNullable.GetValueOrDefault(); }
            // Always stores a value, so setting 0 stores 0 rather than null, unlike
            // ComplianceSearchFolder.ParentFolderID.
            set { PurchaseProgramIDNullable = value; }
        }

        public int? PurchaseProgramIDNullable { get; set; }

        public bool IsPurchaseProgramIDNull
        {
            get { return PurchaseProgramIDNullable == null; }
            set
            {
                // Only true has an effect, clearing the ID; setting false leaves the stored value
                // as it is, null or not.
                if (value)
                {
                    PurchaseProgramIDNullable = null;
                }
            }
        }

        public DateTime LastRenewedDate
        {
            // Returns default(DateTime), that is DateTime.MinValue, when no renewal date is
            // stored.
            get { return LastRenewedDateNullable.GetValueOrDefault(); }
            set { LastRenewedDateNullable = value; }
        }

        public DateTime? LastRenewedDateNullable { get; set; }

        public bool IsLastRenewedDateNull
        {
            get { return LastRenewedDateNullable == null; }
            set
            {
                // As with IsPurchaseProgramIDNull, false is ignored; a cleared date comes back
                // only by assigning LastRenewedDate.
                if (value)
                {
                    LastRenewedDateNullable = null;
                }
            }
        }

        /// <summary>
        /// The start date, as the product's generated row class also names it.
        /// </summary>
        public DateTime? StartDateNullable
        {
            // Reads and writes StartDate itself, so both names always show the same value.
            get { return StartDate; }
            set { StartDate = value; }
        }

        /// <summary>
        /// The end date, as the product's generated row class also names it.
        /// </summary>
        public DateTime? EndDateNullable
        {
            get { return EndDate; }
            // The same aliasing, applied to EndDate.
            set { EndDate = value; }
        }
    }
}
