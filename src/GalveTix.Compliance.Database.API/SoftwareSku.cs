using DevExpress.Xpo;
using GalveTix.Database.API;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// A software SKU: a part number whose purchases its licence definition turns into licences, with its kind and its
    /// encoded definition (description, publisher, licence type and count, maintenance, licence group, pool).
    /// </summary>
    public class SoftwareSku : DatabaseObject
    {
        [Key(true)]
        public int SoftwareSkuID { get; set; }

        public string SKU { get; set; }

        public int SoftwareSkuTypeID { get; set; }

        public int SoftwareLicenseDefinitionID { get; set; }

        public int MaintenanceTypeID { get; set; }

        public string SKUDefinition { get; set; }
    }
}
