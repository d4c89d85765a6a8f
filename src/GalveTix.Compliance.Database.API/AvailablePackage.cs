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
        [Key(true)]
        public int AvailablePackageID { get; set; }

        /// <summary>
        /// The kind of package (<see cref="AvailablePackageType"/>).
        /// </summary>
        public int AvailablePackageTypeID { get; set; }

        /// <summary>
        /// The package's path in the package store, ending in its file name.
        /// </summary>
        public string FullName { get; set; }

        public string Version { get; set; }

        public string Build { get; set; }

        public bool UseInAgentPolicy { get; set; }

        public bool IsDeprecated { get; set; }

        /// <summary>
        /// The package's address relative to the web UI's root.
        /// </summary>
        public string WebUIRelativeURL { get; set; }

        public string DeprecationKBNameNullable { get; set; }

        public string DeprecationKBLinkNullable { get; set; }
    }
}
