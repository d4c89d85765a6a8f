namespace Welrotec.Web.Data.ViewModels.Beacons.IMSettings
{
    /// <summary>
    /// A beacon target whose agents are upgraded.
    /// </summary>
    public class AgentUpgradeTargetsListModel
    {
        public int TargetId { get; set; }

        public string TargetName { get; set; }

        public string TargetDesc { get; set; }

        public bool Internal { get; set; }
    }
}
