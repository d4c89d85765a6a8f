namespace Welrotec.Web.Data.ViewModels.Beacons
{
    /// <summary>
    /// A step of a beacon rule's run (its task step ID).
    /// </summary>
    public enum InventoryType
    {
        NetworkDiscovery = 1,

        RemoteInventory = 2,

        AgentDeployment = 3,

        Adoption = 4
    }
}
