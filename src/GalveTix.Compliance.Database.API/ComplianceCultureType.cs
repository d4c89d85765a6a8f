using DevExpress.Xpo;
using GalveTix.Database.API;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// A language of the user interface.
    /// </summary>
    public class ComplianceCultureType : DatabaseObject
    {
        [Key]
        public string CultureType { get; set; }

        public string DisplayName { get; set; }

        public bool Installed { get; set; }
    }
}
