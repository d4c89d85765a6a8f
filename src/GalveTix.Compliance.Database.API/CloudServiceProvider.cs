using DevExpress.Xpo;
using GalveTix.Database.API;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// A provider of cloud services on whose computers licences may be used.
    /// </summary>
    public class CloudServiceProvider : DatabaseObject
    {
        public CloudServiceProvider()
        {
        }

        /// <summary>
        /// A new provider with the name.
        /// </summary>
        public CloudServiceProvider(string name)
        {
            Name = name;
        }

        [Key(true)]
        public int CloudServiceProviderID { get; set; }

        public string Name { get; set; }

        public bool Selected { get; set; }
    }
}
