using System;
using DevExpress.Xpo;
using GalveTix.Database.API;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// A purchase related to an object, with its change.
    /// </summary>
    public class PurchaseOrderInfo : DatabaseObject
    {
        [Key()]
        public int PurchaseOrderID { get; set; }
    }
}
