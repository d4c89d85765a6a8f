using DevExpress.Xpo;
using GalveTix.Database.API;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// An environment an Oracle instance serves (production, test...).
    /// </summary>
    public class InstanceEnvironment : DatabaseObject
    {
        [Key]
        public int InstanceEnvironmentID { get; set; }

        public string ResourceName { get; set; }

        public string DefaultValue { get; set; }
    }
}
