using System;
using System.Collections.Generic;

namespace Welrotec.Web.Data.ViewModels
{
    /// <summary>
    /// The page to download inventory beacons.
    /// </summary>
    public class DownloadBeaconModel
    {
        public int SelectedBeaconVersion { get; set; }
    }
}
