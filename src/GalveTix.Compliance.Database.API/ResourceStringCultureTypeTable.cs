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
    }
}
