using DevExpress.Xpo;
using GalveTix.Database.API;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// A type of the computer instances that a cloud service provider offers.
    /// </summary>
    public class CloudServiceInstanceType : DatabaseObject
    {
        [Key(true)]
        public int CloudServiceInstanceTypeID { get; set; }

        public string Name { get; set; }
    }
}
