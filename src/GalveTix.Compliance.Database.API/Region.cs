using DevExpress.Xpo;
using GalveTix.Database.API;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// A region of the world, by which locations are grouped and PVU consumption is counted.
    /// </summary>
    public class Region : DatabaseObject
    {
        [Key]
        public int RegionID { get; set; }

        public string DefaultValue { get; set; }
    }
}
