namespace Welrotec.Web.Data.ViewModels
{
    /// <summary>
    /// Types of purchase order lines.
    /// </summary>
    public enum KBSoftwarePurchaseOrderType
    {
        MaintenanceOnly = 1,

        SpecialClassicCAL
    }
}
