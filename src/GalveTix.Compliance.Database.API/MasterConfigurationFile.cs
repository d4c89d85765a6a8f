using System;
using DevExpress.Xpo;
using GalveTix.Database.API;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// A revision of the inventory settings (the master configuration file) that the agents can use.
    /// </summary>
    public class MasterConfigurationFile : DatabaseObject
    {
        [Key(true)]
        public int MasterConfigurationFileID { get; set; }

        public int Revision { get; set; }

        public DateTime DateCreated { get; set; }

        /// <summary>
        /// The inventory settings file of the revision, as the agents download it.
        /// </summary>
        public byte[] FileContent { get; set; }
    }
}
