/*
 * Carries one change to the entitlements a purchase order line gives a licence, as plain
 * properties. The nested EntitlementTransactionStates enum names values that
 * EntitlementTransactionStateID holds.
 */
using System;
using GalveTix.Database.API;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// A change to the entitlements that a purchase order line gives a licence.
    /// </summary>
    public class LicensePODetailTransactionInfo : DatabaseObject
    {
        public bool AllowMaintenanceGap { get; set; }

        public string BusinessUnitPath { get; set; }

        public string CostCenterPath { get; set; }

        public int EffectiveQuantity { get; set; }

        public int EntitlementTransactionID { get; set; }

        /// <summary>
        /// Holds a state as a number; comparing it with EntitlementTransactionStates needs a cast,
        /// as (int)EntitlementTransactionStates.Select is 1.
        /// </summary>
        public int EntitlementTransactionStateID { get; set; }

        public string LocationPath { get; set; }


        public DateTime? PurchaseOrderDate { get; set; }

        public int PurchaseOrderDetailID { get; set; }

        public string PurchaseOrderDetailName { get; set; }

        public string PurchaseOrderDetailType { get; set; }

        public int PurchaseOrderDetailTypeID { get; set; }

        public string PurchaseOrderNo { get; set; }

        public int Quantity { get; set; }

        public int SoftwareLicenseID { get; set; }

        /// <summary>
        /// Null where the line has no SKU type.
        /// </summary>
        public int? SoftwareSkuTypeIDNullable { get; set; }

        public int TotalConsumedCount { get; set; }

        public decimal TotalPrice { get; set; }

        public int TotalUpgradedCount { get; set; }

        /// <summary>
        /// Nullable, so an adjustment that is not set stays distinct from an adjustment of 0; the
        /// same holds for the default below.
        /// </summary>
        public int? TransactionAdjustment { get; set; }

        public int? TransactionAdjustmentDefaultNullable { get; set; }

        /// <summary>
        /// The states of an entitlement transaction.
        /// </summary>
        public enum EntitlementTransactionStates
        {
            /// <summary>
            /// The only state named here, with value 1.
            /// </summary>
            Select = 1
        }
    }
}
