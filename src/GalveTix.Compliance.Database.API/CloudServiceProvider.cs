using DevExpress.Xpo;
using GalveTix.Database.API;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// A provider of cloud services on whose computers licences may be used.
    /// </summary>
    public class CloudServiceProvider : DatabaseObject
    {
        [Key]
        public int CloudServiceProviderID { get; set; }

        public string Name { get; set; }

        public bool Selected { get; set; }
    }
}
