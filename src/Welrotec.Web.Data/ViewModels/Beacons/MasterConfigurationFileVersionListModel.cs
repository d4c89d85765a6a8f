using System;

namespace Welrotec.Web.Data.ViewModels.Beacons
{
    /// <summary>
    /// A revision of the inventory settings (the master configuration file).
    /// </summary>
    public class MasterConfigurationFileVersionListModel
    {
        public int Revision { get; set; }

        public DateTime? DateCreated { get; set; }
    }
}
