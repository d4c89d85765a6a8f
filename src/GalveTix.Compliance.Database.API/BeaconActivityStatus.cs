using System;
using DevExpress.Xpo;
using GalveTix.Database.API;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// A state of an inventory beacon's activity, with the resource name of its text.
    /// </summary>
    public class BeaconActivityStatus : DatabaseObject
    {
        [Key]
        public int BeaconActivityStatusID { get; set; }

        public string ResourceName { get; set; }
    }
}
