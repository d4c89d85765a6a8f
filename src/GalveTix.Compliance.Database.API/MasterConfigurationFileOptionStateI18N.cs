using DevExpress.Xpo;
using GalveTix.Database.API;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// A choice of the revision of the inventory settings that the agents use
    /// (<see cref="MasterConfigurationFileOptionStateEnum"/>), with its name in the current language.
    /// </summary>
    public class MasterConfigurationFileOptionStateI18N : DatabaseObject
    {
        [Key]
        public int MasterConfigurationFileOptionStateID { get; set; }

        public string ResourceName { get; set; }

        public string DefaultValue { get; set; }
    }
}
