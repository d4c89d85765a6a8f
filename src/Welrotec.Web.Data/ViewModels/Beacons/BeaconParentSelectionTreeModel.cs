using System;

namespace Welrotec.Web.Data.ViewModels.Beacons
{
    /// <summary>
    /// An inventory beacon in the tree from which a beacon's parent is chosen.
    /// </summary>
    public class BeaconParentSelectionTreeModel
    {
        public string TreeKey { get; set; }

        public string TreeParentKey { get; set; }

        public string TreeName { get; set; }

        public Guid BeaconUID { get; set; }
    }
}
