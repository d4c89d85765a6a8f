using System;
using DevExpress.Xpo;
using GalveTix.Database.API;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// A revision of the inventory settings (the master configuration file) that has been made available to the agents.
    /// </summary>
    public class MasterConfigurationFileVersions : DatabaseObject
    {
        [Key(true)]
        public int MasterConfigurationFileVersionsID { get; set; }

        public int Revision { get; set; }
    }
}
