namespace Welrotec.Web.Data.ViewModels
{
    /// <summary>
    /// Whether a licence is covered by maintenance.
    /// </summary>
    public enum MaintenanceType
    {
        MaintenanceYes = 1,

        MaintenanceNo
    }
}
