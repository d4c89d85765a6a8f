using System.Collections.Generic;

namespace GalveTix.Compliance.Logic.Core.API.InfosAndCollections
{
    /// <summary>
    /// What a new licence is created from: its template, purchases and properties.
    /// </summary>
    public class LicenseCreation
    {
        public LicenseCreation()
        {
            PrimarySoftwareTitleIDs = new List<int>();
            PurchaseOrderDetailsIDWithEntitlements = new Dictionary<int, int>();
        }

        public string LicenseName { get; set; }

        public int? LicenseTypeID { get; set; }

        /// <summary>
        /// The publisher's name.
        /// </summary>
        public string Publisher { get; set; }

        public string Version { get; set; }

        public string Edition { get; set; }

        public bool CopyEditionAndVersion { get; set; }

        public int? SoftwareLicensePurchaseTypeID { get; set; }

        /// <summary>
        /// The template from which the licence takes its application and use rights, or null where none.
        /// </summary>
        public LicenseTemplate LicenseTemplate { get; set; }

        /// <summary>
        /// The applications that the licence covers.
        /// </summary>
        public List<int> PrimarySoftwareTitleIDs { get; set; }

        /// <summary>
        /// The entitlements that the licence takes, by purchase order line.
        /// </summary>
        public Dictionary<int, int> PurchaseOrderDetailsIDWithEntitlements { get; set; }
    }
}
