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
        [Key(true)]
        public int ContractID { get; set; }

        public string ContractNo { get; set; }

        public string ContractName { get; set; }

        public int? VendorID { get; set; }

        /// <summary>
        /// The day the contract ends, or null where it has no end.
        /// </summary>
        public DateTime? EndDate { get; set; }

        public DateTime? StartDateNullable { get; set; }

        /// <summary>
        /// The end date, as the product's generated row class also names it.
        /// </summary>
        public DateTime? EndDateNullable
        {
            get { return EndDate; }
            set { EndDate = value; }
        }
    }
}
