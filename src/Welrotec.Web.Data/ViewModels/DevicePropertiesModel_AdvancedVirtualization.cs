using Welrotec.Web.Core.Models;

namespace Welrotec.Web.Data.ViewModels
{
    /// <summary>
    /// The virtualization product that a host runs, and the port that it is reached on.
    /// </summary>
    public class DevicePropertiesModel_AdvancedVirtualization
    {
        public StringWithKey<int> VirtualizationProduct { get; set; }

        public int VirtualizationPort { get; set; }
    }
}
