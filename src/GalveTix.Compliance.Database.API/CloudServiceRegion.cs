using DevExpress.Xpo;
using GalveTix.Database.API;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// A region in which a cloud service provider runs computers.
    /// </summary>
    public class CloudServiceRegion : DatabaseObject
    {
        [Key(true)]
        public int CloudServiceRegionID { get; set; }

        public string Name { get; set; }
    }
}
