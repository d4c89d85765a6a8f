namespace Welrotec.Web.Data.ViewModels
{
    /// <summary>
    /// The virtual desktop broker product that a device runs.
    /// </summary>
    public class DevicePropertiesModel_AdvancedVirtualDesktopBrokerProduct
    {
        public string VirtualDesktopBrokerProduct { get; set; }
    }
}
