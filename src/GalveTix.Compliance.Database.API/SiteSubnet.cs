using DevExpress.Xpo;
using GalveTix.Database.API;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// A subnet of a site: the IP addresses whose first <see cref="IPSubnetBits"/> bits are those of <see cref="IPSubnet"/>.
    /// </summary>
    public class SiteSubnet : DatabaseObject
    {
        [Key(true)]
        public int SubnetID { get; set; }

        public string IPSubnet { get; set; }

        public int IPSubnetBits { get; set; }

        public int SiteID { get; set; }

        public bool Enabled { get; set; }

        public bool AutoPopulated { get; set; }
    }
}
