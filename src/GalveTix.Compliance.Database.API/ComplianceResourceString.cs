using DevExpress.Xpo;
using GalveTix.Database.API;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// A resource name that the tenant added, such as a custom property's, whose texts by culture are
    /// in <see cref="ResourceStringCultureType"/>.
    /// </summary>
    public class ComplianceResourceString : DatabaseObject
    {
        public ComplianceResourceString()
        {
        }

        public ComplianceResourceString(string resourceString)
        {
            ResourceString = resourceString;
        }

        [Key]
        public string ResourceString { get; set; }
    }
}
