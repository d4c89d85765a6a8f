using System;
using DevExpress.Xpo;
using GalveTix.Database.API;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// A package of the inventory beacon or agent that can be deployed.
    /// </summary>
    public class AvailablePackage : DatabaseObject
    {
        /// <summary>
        /// The <see cref="PackageTypeID"/> of a beacon package.
        /// </summary>
        public const int BeaconPackageTypeID = 1;

        /// <summary>
        /// The <see cref="PackageTypeID"/> of an inventory agent package.
        /// </summary>
        public const int AgentPackageTypeID = 2;

        [Key(true)]
        public int AvailablePackageID { get; set; }

        public int PackageTypeID { get; set; }

        public string Version { get; set; }

        public string Build { get; set; }
    }
}
