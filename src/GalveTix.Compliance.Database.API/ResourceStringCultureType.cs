using DevExpress.Xpo;
using GalveTix.Database.API;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// The text of a resource name that the tenant added, in one culture.
    /// </summary>
    public class ResourceStringCultureType : DatabaseObject
    {
        public ResourceStringCultureType()
        {
        }

        public ResourceStringCultureType(string resourceString, string cultureType)
        {
            ResourceString = resourceString;
            CultureType = cultureType;
        }

        [Key(true)]
        public int ResourceStringCultureTypeID { get; set; }

        public string ResourceString { get; set; }

        public string CultureType { get; set; }

        public string ResourceValue { get; set; }
    }
}
