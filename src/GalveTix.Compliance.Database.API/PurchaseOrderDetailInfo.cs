/*
 * Carries a purchase order line together with its order's number and date and its location,
 * business unit and cost centre paths, as a flat result with no logic.
 */
using System;
namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// A purchase order line with its purchase's details.
    /// </summary>
    public class PurchaseOrderDetailInfo
    {
        public string BusinessUnitPath { get; set; }

        public string CostCenterPath { get; set; }

        /// <summary>
        /// EffectiveQuantity is kept apart from Quantity, and this type derives neither from the
        /// other.
        /// </summary>
        public int EffectiveQuantity { get; set; }

        public string ItemDescription { get; set; }

        public string LocationPath { get; set; }

        public DateTime? PurchaseOrderDate { get; set; }

        public int PurchaseOrderDetailID { get; set; }

        public string PurchaseOrderDetailType { get; set; }

        public int PurchaseOrderDetailTypeID { get; set; }

        public string PurchaseOrderNo { get; set; }

        public int Quantity { get; set; }

        public int SoftwareSkuTypeID { get; set; }

        /// <summary>
        /// Nullable, so a line may carry no consumed or upgraded count at all.
        /// </summary>
        public int? TotalConsumedCount { get; set; }

        public decimal TotalPrice { get; set; }

        public int? TotalUpgradedCount { get; set; }
    }
}
