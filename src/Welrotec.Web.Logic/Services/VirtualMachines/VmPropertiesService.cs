/*
 * Finds VM hosts by name. The session query is limited to rows with computer type ID 2. When
 * search text is given, it is further limited to names containing that text, with both sides
 * upper-cased so case is ignored. Null or empty text returns every such row.
 */
using System.Collections.Generic;
using System.Linq;
using Welrotec.Web.Data.ViewModels;
using GalveTix.Compliance.Database.API;

namespace Welrotec.Web.Logic.Services.VirtualMachines
{
    public class VmPropertiesService : LogicServiceBase<IVmPropertiesService>, IVmPropertiesService
    {
        public VmPropertiesService(IComplianceDatabaseLayer databaseLayer)
            : base(databaseLayer)
        {
        }

        public IEnumerable<VmPropertiesSearchModel> SearchForVmHosts(string searchText)
        {
            var query = Session.Query<VmPropertiesSearchModel>().Where(cc => cc.ComplianceComputerTypeID == 2)
                .Select(vh => vh);

            if (!string.IsNullOrEmpty(searchText))
            {
                query = query.Where(x => x.Name.ToUpper().Contains(searchText.ToUpper()));
            }
            
            return query;
        }
    }
}
