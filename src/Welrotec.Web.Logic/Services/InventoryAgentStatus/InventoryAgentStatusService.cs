/*
 * Queries agent status rows, optionally limited to agents whose latest identified version date is
 * on or after a start date.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DevExpress.Xpo;
using Welrotec.Web.Core;
using Welrotec.Web.Data.ViewModels;
using Welrotec.Xpo;
using GalveTix.Compliance.Database.API;

namespace Welrotec.Web.Logic.Services.InventoryAgentStatus
{
    public class InventoryAgentStatusService : LogicServiceBase<IInventoryAgentStatusService>, IInventoryAgentStatusService
    {
        public InventoryAgentStatusService(IComplianceDatabaseLayer databaseLayer) :
            base(databaseLayer)
        {
            Ensure.ArgumentNotNull("complianceSession", databaseLayer);
        }

        public IEnumerable<InventoryAgentStatusModel> GetInventoryAgentStatus(DateTime? startDate)
        {
            // Maps the model type to the dbo.Grid_AgentStatus table on this session before the
            // query is built.
            XpoSessionHelper.OverrideTableName<InventoryAgentStatusModel>(Session, "dbo.Grid_AgentStatus");

            IQueryable<InventoryAgentStatusModel> result = Session.Query<InventoryAgentStatusModel>();

            if (startDate.HasValue)
            {
                // Rows with no identified date stay in the result whatever the start date.
                result = result.Where(
                    i =>
                        (i.LatestVersionIdentifiedDate == null) ||
                        (i.LatestVersionIdentifiedDate.Value >= startDate.Value));
            }
            
            // Returned as an unexecuted query, which runs only when the caller enumerates it.
            return result;
        }
    }
}
