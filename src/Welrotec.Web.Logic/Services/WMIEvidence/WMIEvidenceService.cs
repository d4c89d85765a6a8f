/*
 * Searches WMI application evidence by wrapping the session's evidence list query with the search
 * text. The constructor rejects a null system settings service and stores it in a field. The
 * search itself uses only the session from the base class.
 */
using System.Collections.Generic;
using Welrotec.Web.Data.ViewModels;
using Welrotec.Web.Logic.Services.SystemSettings;
using GalveTix.Compliance.Database.API;
using Welrotec.Web.Core;
using Welrotec.Web.Core.Caching;
using Welrotec.Web.Core.Models;

namespace Welrotec.Web.Logic.Services.WMIEvidence
{
    public class WMIEvidenceService : LogicServiceBase<IWMIEvidenceService>, IWMIEvidenceService
    {
        private ISystemSettingsService m_systemSettings;

        public WMIEvidenceService(IComplianceDatabaseLayer databaseLayer,
            ISystemSettingsService systemSettings)
            : base(databaseLayer)
        {
            Ensure.ArgumentNotNull("system settings", systemSettings);

            m_systemSettings = systemSettings;
        }

        public IEnumerable<ApplicationEvidenceWMIListModel> SearchForWMIEvidence(string searchText)
        {
            var query = Session.Query<ApplicationEvidenceWMIListModel>();
            return new SearchQueryable<ApplicationEvidenceWMIListModel>(query, searchText);
        }
    }
}
