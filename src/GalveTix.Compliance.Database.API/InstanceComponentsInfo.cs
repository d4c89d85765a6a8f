using DevExpress.Xpo;
using GalveTix.Database.API;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// An option of an Oracle instance as the instance's edit saves it: the row's change in its modify state.
    /// </summary>
    public class InstanceComponentsInfo : DatabaseObject
    {
        public int InstanceID { get; set; }

        public int SoftwareTitleID { get; set; }

        /// <summary>
        /// Whether inventory found the option used.
        /// </summary>
        public bool UsedInInventory { get; set; }

        public string UsageSource { get; set; }

        public bool IsUsageSourceNull { get; set; }

        /// <summary>
        /// The use the instance's grid shows, as text.
        /// </summary>
        public string isUsed { get; set; }

        public int UsedOverride { get; set; }

        public bool IsUsedOverrideNull { get; set; }
    }
}
