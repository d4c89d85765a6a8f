using System;
using DevExpress.Xpo;
using GalveTix.Database.API;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// A virtualization product that a host can run, such as VMware vCenter.
    /// </summary>
    public class VirtualizationProductName : DatabaseObject
    {
        [Key]
        public int VirtualizationProductNameID { get; set; }

        public string ProductName { get; set; }
    }
}
