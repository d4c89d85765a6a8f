/*
 * Searches virtual machines. The session's computer query is first limited to rows whose
 * compliance computer type is VirtualMachine, and that filtered query is then wrapped with the
 * search text, so the text applies on top of the type filter.
 */
using System.Collections.Generic;
using System.Linq;
using Welrotec.Web.Data.ViewModels;
using GalveTix.Compliance.Database.API;
using Welrotec.Web.Core.Models;

namespace Welrotec.Web.Logic.Services.VirtualMachines
{
    public class VirtualMachinesService : LogicServiceBase<IVirtualMachinesService>, IVirtualMachinesService
    {
        public VirtualMachinesService(IComplianceDatabaseLayer databaseLayer)
            : base(databaseLayer)
        {
        }

        public IEnumerable<VirtualMachinesSearchModel> SearchForVirtualMachines(string searchText)
        {
            return new SearchQueryable<VirtualMachinesSearchModel>(Session.Query<VirtualMachinesSearchModel>()
                .Where(comp => comp.ComplianceComputerTypeID == (int)ComplianceComputerType.VirtualMachine),
                searchText);
        }
    }
}
