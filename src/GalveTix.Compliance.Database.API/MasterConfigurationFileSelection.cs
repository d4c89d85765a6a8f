using System;
using DevExpress.Xpo;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// The revision of the inventory settings that the agents use, and who chose it.
    /// </summary>
    public class MasterConfigurationFileSelection : GalveTix.Database.API.DatabaseObject
    {
        [Key(true)]
        public int MasterConfigurationFileSelectionID { get; set; }

        public int MasterConfigurationFileOptionStateID { get; set; }

        public int Revision { get; set; }

        public DateTime UpdatedDate { get; set; }

        public string UpdatedBy { get; set; }
    }
}
