using System;
using DevExpress.Xpo;
using GalveTix.Database.API;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// A vendor related to a contract, as an additional or a third-party vendor.
    /// </summary>
    public class ContractVendor : DatabaseObject
    {
        [Key(true)]
        public int ContractVendorID { get; set; }

        public int ContractID { get; set; }

        public int VendorID { get; set; }

        public bool ThirdParty { get; set; }
    }
}
