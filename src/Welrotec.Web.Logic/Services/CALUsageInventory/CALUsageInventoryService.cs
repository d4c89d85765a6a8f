/*
 * Provides searchable lists for the CAL usage inventory: accessing users, accessing devices,
 * servers and access evidence. Each method queries its view model through the Session inherited
 * from LogicServiceBase and wraps that query in a SearchQueryable with the caller's search text.
 * None of them add filters of their own, and they share no state beyond that session.
 */
using Welrotec.Web.Core;
using Welrotec.Web.Core.Models;
using Welrotec.Web.Data.ViewModels;
using GalveTix.Compliance.Database.API;
using System.Collections.Generic;
using Welrotec.Web.Data.ViewModels.Reports;

namespace Welrotec.Web.Logic.Services.CALUsageInventory
{
    public partial class CALUsageInventoryService : LogicServiceBase<ICALUsageInventoryService>, ICALUsageInventoryService
    {
        public CALUsageInventoryService(IComplianceDatabaseLayer databaseLayer) : base(databaseLayer) { }

        /// <summary>
        /// The search text goes straight to SearchQueryable; this method does no checking of its
        /// own, and the same holds for the three methods below.
        /// </summary>
        public IEnumerable<CALAccessingUserList> GetCALUsageInventoryAccessingUserList(string searchText)
        {
            return new SearchQueryable<CALAccessingUserList>(
                Session.Query<CALAccessingUserList>(),
                searchText);
        }

        public IEnumerable<CALAccessingDeviceList> GetCALUsageInventoryAccessingDeviceList(string searchText)
        {
            return new SearchQueryable<CALAccessingDeviceList>(
                Session.Query<CALAccessingDeviceList>(), 
                searchText);
        }

        public IEnumerable<CALServerList> GetCALUsageInventoryServerList(string searchText)
        {
            return new SearchQueryable <CALServerList>(
                Session.Query<CALServerList>(),
                searchText);
        }

        public IEnumerable<CALAccessEvidenceList> GetCALUsageInventoryAccessingEvidenceList(string searchText)
        {
            return new SearchQueryable<CALAccessEvidenceList>(
                Session.Query<CALAccessEvidenceList>(),
                searchText);
        }
    }
}
