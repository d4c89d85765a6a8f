using System.Collections.Generic;

namespace GalveTix.Compliance.Logic.Core.API.InfosAndCollections
{
    /// <summary>
    /// A SKU found by its part number: the properties of its definition, its kind, maintenance type and licence type.
    /// </summary>
    public class SoftwareSkuInfo
    {
        public SoftwareSkuInfo()
        {
            PropertyValuePair = new List<SoftwareSkuPropertyValue>();
        }

        public int SoftwareSkuID { get; set; }

        public List<SoftwareSkuPropertyValue> PropertyValuePair { get; set; }

        public int SoftwareSkuTypeID { get; set; }

        public int MaintenanceTypeID { get; set; }

        /// <summary>
        /// The name of the licence type that the SKU's licence definition gives.
        /// </summary>
        public string LicenseTypeI18N { get; set; }
    }
}
