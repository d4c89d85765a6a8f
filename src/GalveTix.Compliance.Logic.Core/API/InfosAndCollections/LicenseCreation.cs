using System.Collections.Generic;
namespace GalveTix.Compliance.Logic.Core.API.InfosAndCollections
{
    /// <summary>
    /// What a new licence is created from: its template, purchases and properties.
    /// </summary>
    public class LicenseCreation
    {
        public bool CopyEditionAndVersion { get; set; }

        public string Edition { get; set; }

        public string LicenseName { get; set; }

        public LicenseCreation_LicenseTemplate LicenseTemplate { get; set; } = new LicenseCreation_LicenseTemplate();

        public int LicenseTypeID { get; set; }

        public string Publisher { get; set; }

        public Dictionary<int, int> PurchaseOrderDetailsIDWithEntitlements { get; set; }

        public int? SoftwareLicensePurchaseTypeID { get; set; }

        public string Version { get; set; }
    }
}
