/*
 * Declares two separate single-method search contracts, one for VM hosts and one for virtual
 * machines, and each takes search text.
 */
using Welrotec.Web.Data.ViewModels;
using System.Collections.Generic;
using System.Web;

namespace Welrotec.Web.Logic.Services.VirtualMachines
{
    public interface IVmPropertiesService : ILogicService
    {
        IEnumerable<VmPropertiesSearchModel> SearchForVmHosts(string searchText);
    }

    public interface IVirtualMachinesService : ILogicService
    {
        IEnumerable<VirtualMachinesSearchModel> SearchForVirtualMachines(string searchText);
    }
}
