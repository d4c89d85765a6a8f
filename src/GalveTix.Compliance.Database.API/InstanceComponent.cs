using DevExpress.Xpo;
using GalveTix.Database.API;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// An option (a component such as Partitioning) installed in an Oracle instance, with the operator's override of its use.
    /// </summary>
    public class InstanceComponent : DatabaseObject
    {
        [Key(true)]
        public int InstanceComponentID { get; set; }

        public int InstanceID { get; set; }

        /// <summary>
        /// The option's application.
        /// </summary>
        public int SoftwareTitleID { get; set; }

        /// <summary>
        /// The operator's decision: 1 used, 0 not used; null where the inventory decides.
        /// </summary>
        public int? UsedOverride { get; set; }

        public string UsageSource { get; set; }
    }
}
