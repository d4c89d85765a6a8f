/*
 * A hardware asset row holds its identity, vendor and type, its inventory dates, where and to whom
 * it belongs, and its acquisition, warranty, depreciation, chargeback, lease and end-of-life
 * values. It also records who created or last changed it. ParentAssetID and IsParentAssetIDNull
 * give two views of the same parent link, and each money amount carries its own currency-rate ID.
 */
using System;
using DevExpress.Xpo;
using GalveTix.Database.API;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// A hardware asset.
    /// </summary>
    public class Asset : DatabaseObject
    {
        /// <summary>
        /// The key is generated by the database when the row is first saved, so a new asset has no
        /// ID before that save.
        /// </summary>
        [Key(true)]
        public int AssetID { get; set; }

        public string ShortDescription { get; set; }

        public int? VendorID { get; set; }

        public int AssetTypeID { get; set; }

        public string AssetTag { get; set; }

        public string SerialNumber { get; set; }

        public string Manufacturer { get; set; }

        public string ModelNo { get; set; }

        public string ManufacturerPartNo { get; set; }

        public string Comments { get; set; }

        public int AssetStatusID { get; set; }

        /// <summary>
        /// The asset that this one is a sub-asset of; 0 where it has none.
        /// </summary>
        public int ParentAssetID { get; set; }

        /// <summary>
        /// Whether the asset is no sub-asset; setting it true detaches it from its parent.
        /// </summary>
        public bool IsParentAssetIDNull
        {
            // Setting true clears the parent to 0, but setting false leaves ParentAssetID as it
            // is. For example, a parent of 12 set to true becomes 0, and setting false afterwards
            // keeps 0, so a parent cannot be restored this way.
            get { return ParentAssetID == 0; }
            set { ParentAssetID = value ? 0 : ParentAssetID; }
        }

        public DateTime? InventoryDate { get; set; }

        public string InventoryAgent { get; set; }

        public DateTime? InventoryDateManual { get; set; }

        public string InventoryAgentManual { get; set; }

        public DateTime? InstallationDate { get; set; }

        public string LocationID { get; set; }

        public string BusinessUnitID { get; set; }

        public string CostCenterID { get; set; }

        public string CategoryID { get; set; }

        /// <summary>
        /// Null means the asset has no user assigned.
        /// </summary>
        public int? AssignToUserIDNullable { get; set; }

        public int AcquisitionModeID { get; set; }

        public DateTime? DeliveryDate { get; set; }

        public int AssetWarrantyTypeID { get; set; }

        public DateTime? WarrantyExpirationDate { get; set; }

        /// <summary>
        /// The depreciation fields are nullable, so an asset may have no depreciation data at all.
        /// </summary>
        public int? DepreciationMethodIDNullable { get; set; }

        public int? DepreciationPeriod { get; set; }

        public decimal? DepreciationRate { get; set; }

        /// <summary>
        /// Each amount sits beside its own currency-rate ID, so two amounts of the same asset can
        /// refer to different rates. The amount and its rate must be set together.
        /// </summary>
        public decimal? DepreciationCurrentValue { get; set; }

        public int? DepreciationCurrentValueCurrencyRateID { get; set; }

        public decimal? DepreciationResidualValue { get; set; }

        public int? DepreciationResidualValueCurrencyRateID { get; set; }

        public decimal? ChargeBackPrice { get; set; }

        public int? ChargeBackPriceCurrencyRateID { get; set; }

        public int ChargeBackPeriodID { get; set; }

        public DateTime? LeaseStartDate { get; set; }

        public DateTime? LeaseEndDate { get; set; }

        public string LeaseName { get; set; }

        public string LeaseNo { get; set; }

        public decimal? LeasePrice { get; set; }

        public int? LeasePriceCurrencyRateID { get; set; }

        public decimal? LeaseBuyoutCost { get; set; }

        public int? LeaseBuyoutCostCurrencyRateID { get; set; }

        public decimal? LeasePeriodicPayment { get; set; }

        public int? LeasePeriodicPaymentCurrencyRateID { get; set; }

        /// <summary>
        /// These IDs are not nullable, so a new object holds 0 here, whereas the nullable amounts
        /// beside them start as null.
        /// </summary>
        public int LeasePeriodTypeID { get; set; }

        public DateTime? LeaseTerminationDate { get; set; }

        public int LeaseEndReasonID { get; set; }

        public int EndOfLifeReasonID { get; set; }

        public DateTime? RetirementDate { get; set; }

        public DateTime? DisposalDate { get; set; }

        public decimal? WrittenOffValue { get; set; }

        public int? WrittenOffValueCurrencyRateID { get; set; }

        public decimal? ResalePrice { get; set; }

        public int? ResalePriceCurrencyRateID { get; set; }

        public string EndOfLifeRecipient { get; set; }

        public string CreationUser { get; set; }

        public DateTime? CreationDate { get; set; }

        public string UpdatedUser { get; set; }

        public DateTime? UpdatedDate { get; set; }

        /// <summary>
        /// The purchase order line that bought the asset.
        /// </summary>
        public int? PurchaseOrderDetailID { get; set; }
    }
}
