using System;
using DevExpress.Xpo;
using GalveTix.Database.API;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// A line of a purchase order, with the dates of the maintenance or service agreement it buys.
    /// </summary>
    public class PurchaseOrderDetail : DatabaseObject
    {
        [Key(true)]
        public int PurchaseOrderDetailID { get; set; }

        public int PurchaseOrderID { get; set; }

        /// <summary>
        /// The contract that the line is related to, if any.
        /// </summary>
        public int? ContractID { get; set; }

        public int PurchaseOrderDetailTypeID { get; set; }

        public string ItemDescription { get; set; }

        public int Quantity { get; set; }

        public bool MaintenanceOrServiceAgreement { get; set; }

        public DateTime? EffectiveDateNullable { get; set; }

        public DateTime EffectiveDate
        {
            get { return EffectiveDateNullable.GetValueOrDefault(); }
            set { EffectiveDateNullable = value; }
        }

        public DateTime? ExpiryDateNullable { get; set; }

        public DateTime ExpiryDate
        {
            get { return ExpiryDateNullable.GetValueOrDefault(); }
            set { ExpiryDateNullable = value; }
        }
    }
}
