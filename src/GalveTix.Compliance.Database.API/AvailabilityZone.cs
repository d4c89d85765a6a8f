using DevExpress.Xpo;
using GalveTix.Database.API;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// An availability zone of a cloud service region.
    /// </summary>
    public class AvailabilityZone : DatabaseObject
    {
        [Key(true)]
        public int AvailabilityZoneID { get; set; }

        public string Name { get; set; }
    }
}
