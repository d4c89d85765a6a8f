using DevExpress.Xpo;
using GalveTix.Database.API;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// A site of the network: the devices in its subnets belong to it.
    /// </summary>
    public class Site : DatabaseObject
    {
        [Key(true)]
        public int SiteID { get; set; }

        public string Name { get; set; }

        public bool Enabled { get; set; }

        public bool AutoPopulated { get; set; }
    }
}
