namespace GalveTix.Compliance.Logic.Core.Impl.ProcessingEngines
{
    /// <summary>
    /// Recommends licences to which expiring maintenance may move.
    /// </summary>
    public class MoveMaintenanceLogic
    {
    }
}
