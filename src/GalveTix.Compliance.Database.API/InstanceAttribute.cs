using DevExpress.Xpo;
using GalveTix.Database.API;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// A name and value that inventory reported for an Oracle instance.
    /// </summary>
    public class InstanceAttribute : DatabaseObject
    {
        [Key(true)]
        public int InstanceAttributeID { get; set; }

        public int InstanceID { get; set; }

        public string AttributeName { get; set; }

        public string AttributeValue { get; set; }
    }
}
