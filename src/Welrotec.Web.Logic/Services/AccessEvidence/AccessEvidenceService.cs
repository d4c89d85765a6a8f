/*
 * Serves access-evidence data to the web layer by splitting work between direct queries and a
 * persistence strategy. List, search, lookup and duplicate-name reads run as queries on the
 * Session inherited from LogicServiceBase. Loading for edit, saving, and the assign, unassign,
 * ignore and recover actions go to the AccessEvidencePersistenceStrategy given at construction.
 * The list getters narrow one shared list model by its Ignored flag, Assigned flag and StatusId.
 * The application and computer grids first point the session at a table-valued database function
 * and then query it, so those two steps must run in that order.
 */
using Welrotec.LicenseManagement;
using Welrotec.Web.Core;
using Welrotec.Web.Core.Models;
using Welrotec.Web.Core.Persistence;
using Welrotec.Web.Data.ViewModels;
using Welrotec.Web.Logic.Persistence;
using GalveTix.Compliance.Database;
using GalveTix.Compliance.Database.API;
using GalveTix.Database;
using GalveTix.Database.Xpo;
using System.Collections.Generic;
using System.Linq;

namespace Welrotec.Web.Logic.Services.AccessEvidence
{
    public class AccessEvidenceService : LogicServiceBase<IAccessEvidenceService>, IAccessEvidenceService
    {
        /// <summary>
        /// Set once in the constructor after a null check; every edit, save and state-change call
        /// in this class goes through it.
        /// </summary>
        private AccessEvidencePersistenceStrategy m_persistence;

        public AccessEvidenceService(IComplianceDatabaseLayer databaseLayer, AccessEvidencePersistenceStrategy persistence)
            : base(databaseLayer)
        {
            Ensure.ArgumentNotNull("persistence", persistence);
            m_persistence = persistence;
        }

        /// <summary>
        /// Returns every row of the list model with no filter, so ignored entries appear here as
        /// well as in the subsets below.
        /// </summary>
        public IEnumerable<AccessEvidenceListModel> GetAllAccessEvidence()
        {
            return Session.Query<AccessEvidenceListModel>();
        }

        public IEnumerable<AccessEvidenceListModel> GetIgnoredAccessEvidence()
        {
            return Session.Query<AccessEvidenceListModel>().Where(m => m.Ignored == true);
        }

        public IEnumerable<AccessEvidenceListModel> GetInactiveAccessEvidence()
        {
            // Ignored rows are excluded, so an item counts as inactive only while it is not
            // ignored; GetIgnoredAccessEvidence returns ignored rows whatever their status.
            return Session.Query<AccessEvidenceListModel>().Where(m => m.Ignored == false && m.StatusId == (int)DataAccessEvidenceStatus.Inactive);
        }

        public IEnumerable<AccessEvidenceListModel> GetDiscoveredAccessEvidence()
        {
            return Session.Query<AccessEvidenceListModel>().Where(m => m.Ignored == false && m.StatusId == (int)DataAccessEvidenceStatus.Discovered);
        }

        public IEnumerable<AccessEvidenceListModel> GetUnrecognizedAccessEvidence()
        {
            // A narrower subset of the discovered list that also requires the row to be
            // unassigned, so each result here also appears in GetDiscoveredAccessEvidence.
            return Session.Query<AccessEvidenceListModel>().Where(m => m.Ignored == false && m.Assigned == false && m.StatusId == (int)DataAccessEvidenceStatus.Discovered);
        }
        public AccessEvidencePropertiesModel GetAccessEvidenceForEdit(int id)
        {
            AccessEvidencePropertiesModel model = null;
            model = m_persistence.Load(id);


            return model;

        }
        /// <summary>
        /// Searches only the rows that GetAccessibleEvidence allows for the current license, with
        /// the search text handed to SearchQueryable.
        /// </summary>
        public IEnumerable<AccessEvidenceSearchModel> SearchForAccessEvidence(string searchText)
        {
            return new SearchQueryable<AccessEvidenceSearchModel>(GetAccessibleEvidence(), searchText);
        }

        private IQueryable<AccessEvidenceSearchModel> GetAccessibleEvidence()
        {
            // When HasFNMSProductAppRatLicenseOnly holds for the current license, only evidence
            // with Matches above zero is searchable; otherwise all evidence is.
            return License.CurrentLicense.HasFNMSProductAppRatLicenseOnly()
                ? Session.Query<AccessEvidenceSearchModel>().Where(e => e.Matches > 0)
                : Session.Query<AccessEvidenceSearchModel>();
        }

        public AccessEvidencePropertiesModel GetEmptyAccessEvidenceForEdit()
        {
            return m_persistence.LoadEmpty();
        }

        public void UnassignEvidence(int[] evidenceIds)
        {
            m_persistence.UnassignEvidence(evidenceIds);
        }

        public void AssignAccessEvidenceToApplication(int[] evidenceIDs, int[] applicationIDs)
        {
            m_persistence.AssignEvidence(evidenceIDs, applicationIDs);
        }

        public IEnumerable<AccessEvidenceApplicationListModel> GetApplications(int? id, ListChanges<int> changes)
        {
            // Points the session at the grid function for this evidence id and passes the pending
            // list changes as the @Changes parameter. This must come before the Query call below,
            // which reads from that function. A null id is passed through as is.
            Session.SetChangesTableFunction<AccessEvidenceApplicationListModel, int>(
                "dbo.Grid_ApplicationListModelByAccessEvidence({0}, @Changes)",
                changes,
                id);
            return Session.Query<AccessEvidenceApplicationListModel>();
        }

        public IEnumerable<AccessEvidenceComputerListModel> GetComputers(int id)
        {
            // Same pattern as GetApplications but without changes: redirect the session to the
            // per-evidence computer function, then query it.
            Session.OverrideTableName<AccessEvidenceComputerListModel>("dbo.Grid_ComputerListModelByAccessEvidence({0})", id);
            return Session.Query<AccessEvidenceComputerListModel>();
        }

        /// <summary>
        /// Looks for another evidence record with the same name, version, publisher and edition,
        /// compared case-insensitively through ToUpper. The record with evidenceID is excluded, so
        /// an item being edited does not collide with itself. For example, checking id 5 named
        /// "Office" returns true when id 7 is stored as "OFFICE" with the same version, publisher
        /// and edition.
        /// </summary>
        public bool IsAccessEvidenceNameExists(string evidenceName, int evidenceID, string version, string publisher, string edition)
        {
            int count = Session.Query<AccessEvidenceListModel>().Where(x => x.Name.ToUpper() == evidenceName.ToUpper() &&
                                                                x.AccessEvidenceId != evidenceID &&
                                                                x.Version.ToUpper() == version.ToUpper() &&
                                                                x.Publisher.ToUpper() == publisher.ToUpper() &&
                                                                x.Edition.ToUpper() == edition.ToUpper()
                                                                ).Count();

            if (count == 0)
                return false;
            else
                return true;
        }

        public void SaveEvidence(AccessEvidencePropertiesModel accessEvidence)
        {
            m_persistence.Save(accessEvidence);
        }

        public void RecoverEvidence(int[] evidenceIds)
        {
            m_persistence.RecoverEvidence(evidenceIds);
        }

        public void IgnoreEvidence(int[] evidenceIds)
        {
            m_persistence.IgnoreEvidence(evidenceIds);
        }

        public void GetAccessEvidenceGeneralInformation(int evidenceID, ApplicationEditModel model)
        {
            // Reads the first list row with the given id and copies its fields into the caller's
            // model. Name joins name and version with a space, so "Office" and "16" give "Office
            // 16", while Product keeps the bare name.
            var evidence = Session.Query<AccessEvidenceListModel>().Where(x => x.AccessEvidenceId == evidenceID).FirstOrDefault();

            model.Publisher = evidence.Publisher;
            model.Name = evidence.Name + " " + evidence.Version;
            model.Version = evidence.Version;
            model.Edition = evidence.Edition;
            model.Product = evidence.Name;
        }
    }
}
