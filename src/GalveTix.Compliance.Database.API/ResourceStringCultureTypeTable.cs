using System.Linq;
using GalveTix.Database.Xpo;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// The texts, by culture, of the resource names that the tenant added.
    /// </summary>
    public class ResourceStringCultureTypeTable : TableBase<ResourceStringCultureType>
    {
        public ResourceStringCultureTypeTable(XpoSession session)
            : base(session)
        {
        }

        public ResourceStringCultureType GetByResourceStringCultureType(string resourceString, string cultureType)
        {
            return Session.Query<ResourceStringCultureType>().FirstOrDefault(r => r.ResourceString == resourceString && r.CultureType == cultureType);
        }
    }
}
