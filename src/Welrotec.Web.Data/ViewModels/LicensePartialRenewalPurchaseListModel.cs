/*
 * Describes one purchase line of a licence under partial renewal: its dates, whether it covers
 * only maintenance, its licensed and maintained counts, its purchase order detail and type, and
 * the quantity to transfer.
 */
using System;

namespace Welrotec.Web.Data.ViewModels
{
    /// <summary>
    /// A purchase of a licence being partially renewed, with the quantity to transfer.
    /// </summary>
    public class LicensePartialRenewalPurchaseListModel
    {
        public DateTime? EffectiveDate { get; set; }

        public DateTime? ExpiryDate { get; set; }

        public int IsExpiring { get; set; }

        public bool IsMaintenanceOnly { get; set; }

        public int Licensed { get; set; }

        public int Maintained { get; set; }

        public DateTime PurchaseOrderDate { get; set; }

        public int PurchaseOrderDetailID { get; set; }

        public int PurchaseOrderDetailTypeID { get; set; }

        public int SoftwareLicenseID { get; set; }

        /// <summary>
        /// Nullable, so a purchase can have no SKU type.
        /// </summary>
        public int? SoftwareSKUTypeID { get; set; }

        public int TransferQuantity { get; set; }
    }
}
