using DevExpress.Xpo;
using GalveTix.Database.API;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// The text of a resource string in one culture.
    /// </summary>
    public class ComplianceTranslation : DatabaseObject
    {
        public int ComplianceTranslationID { get; set; }

        public string CultureType { get; set; }

        /// <summary>
        /// The resource's name, by which the text is found.
        /// </summary>
        [Key]
        public string ResourceString { get; set; }

        public string ResourceValue { get; set; }
    }
}
