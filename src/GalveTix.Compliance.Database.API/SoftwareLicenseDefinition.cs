using DevExpress.Xpo;
using GalveTix.Database.API;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// The definition of the licences that a SKU gives: the template from which they are made.
    /// </summary>
    public class SoftwareLicenseDefinition : DatabaseObject
    {
        [Key(true)]
        public int SoftwareLicenseDefinitionID { get; set; }

        public string LicenseDefinition { get; set; }
    }
}
