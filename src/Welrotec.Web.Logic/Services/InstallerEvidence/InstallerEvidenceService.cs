/*
 * Serves installer evidence for the web layer. Read queries go through the inherited Session
 * against grid and list view models. Loading, saving, deleting, ignoring, assigning and recovering
 * are handed to the injected persistence strategy. The application and computer grids first point
 * the session at a per-evidence table function and then query it, so the setup call must come
 * before the query. Deletion drops ids flagged UpdatedByARL, and search narrows its results under
 * one license condition.
 */
using Welrotec.Web.Data.ViewModels;
using Welrotec.Web.Core.Persistence;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using GalveTix.Compliance.Database.API;
using Welrotec.Web.Core;
using Welrotec.Web.Logic.Persistence;
using GalveTix.Compliance.Logic.Core.API;
using Welrotec.Web.Core.Models;

namespace Welrotec.Web.Logic.Services.InstallerEvidence
{
    public class InstallerEvidenceService : LogicServiceBase<IInstallerEvidenceService>, IInstallerEvidenceService
    {
        /// <summary>
        /// Persistence strategy that does every write and every edit-model load; the constructor
        /// rejects null.
        /// </summary>
        private InstallerEvidencePersistenceStrategy m_persistence;
        
        public InstallerEvidenceService(IComplianceDatabaseLayer databaseLayer, InstallerEvidencePersistenceStrategy persistence) : base(databaseLayer)
        {
            Ensure.ArgumentNotNull("persistence", persistence);
            m_persistence = persistence;
        }

        public IEnumerable<InstallerEvidenceListModel> GetAllInstallerEvidence()
        {            
            // Unfiltered, so ignored evidence and evidence in every status are included.
            return Session.Query<InstallerEvidenceListModel>();
        }

        public InstallerEvidencePropertiesModel GetInstallerEvidenceForEdit(int id)
        {
            InstallerEvidencePropertiesModel installerEvidence = null;

            installerEvidence = m_persistence.Load(id);
            
            return installerEvidence;
        }

        public InstallerEvidencePropertiesModel GetEmptyInstallerEvidenceForEdit()
        {
            return m_persistence.LoadEmpty();
        }

        /// <summary>
        /// The nullable id and the change list are passed to the table function, with id filling
        /// its {0} slot.
        /// </summary>
        public IEnumerable<EvidenceApplicationListModel> GetApplications(int? id, ListChanges<int> changes)
        {
            // SetChangesTableFunction first to ensure the correct ChangeTable is used if merging is done!
            Session.SetChangesTableFunction<EvidenceApplicationListModel, int>("dbo.Grid_ApplicationListModelByInstallerEvidence({0}, @Changes)", changes, id);

            return Session.Query<EvidenceApplicationListModel>();
        }

        public IEnumerable<InstallerEvidenceComputerListModel> GetComputers(int id)
        {
            // Using a function to avoid mismatched metadata in queries containing "order by", "skip" or "take" clauses.
            Session.OverrideTableName<InstallerEvidenceComputerListModel>("dbo.Grid_ComputerListModelByInstallerEvidence({0})", id);

            // The id fills {0}, so the query returns only the computers for that evidence.
            return Session.Query<InstallerEvidenceComputerListModel>();
        }

        public void SaveEvidence(InstallerEvidencePropertiesModel installerEvidence)
        {
            m_persistence.Save(installerEvidence);
        }

        public void DeleteInstallerEvidence(IEnumerable<int> evidenceIds)
        {
            int[] ids = null;
            // This keeps only the requested ids that exist in InstallerEvidenceInfo and are not
            // UpdatedByARL. For example, a request for {3, 4, 9}, where 4 is flagged and 9 has no
            // row, deletes only {3}. Dropped ids are skipped without any error.
            ids = (from iei in Session.Query<InstallerEvidenceInfo>() where evidenceIds.Contains(iei.InstallerEvidenceID) && iei.UpdatedByARL == false select iei.InstallerEvidenceID).ToArray();

            // The persistence call is skipped when no ids are left after filtering.
            if(ids.Count() > 0)
            {
                m_persistence.DeleteMultiple(ids);
            }
        }

        public void IgnoreEvidence(int[] evidenceIds)
        {
            m_persistence.IgnoreEvidence(evidenceIds);
        }

        public void UnassignEvidence(int[] evidenceIds)
        {
            m_persistence.UnassignEvidence(evidenceIds);
        }

        public void RecoverEvidence(int[] evidenceIds)
        {
            m_persistence.RecoverEvidence(evidenceIds);
        }

        public IEnumerable<InstallerEvidenceListModel> GetIgnoredInstallerEvidence()
        {
            return Session.Query<InstallerEvidenceListModel>().Where(m => m.Ignored == true);
        }

        public IEnumerable<InstallerEvidenceListModel> GetInactiveInstallerEvidence()
        {
            return Session.Query<InstallerEvidenceListModel>().Where(m => m.Ignored == false && m.StatusId == 2);
        }

        public IEnumerable<InstallerEvidenceListModel> GetDiscoveredInstallerEvidence()
        {
            // Non-ignored evidence with StatusId 1; the unrecognized list below is this same set
            // narrowed to unassigned rows.
            return Session.Query<InstallerEvidenceListModel>().Where(m => m.Ignored == false && m.StatusId == 1);
        }

        public IEnumerable<InstallerEvidenceListModel> GetUnrecognizedInstallerEvidence()
        {
            return Session.Query<InstallerEvidenceListModel>().Where(m => m.Ignored == false && m.Assigned == false && m.StatusId == 1);
        }

        public bool IsInstallerEvidenceNameExists(string evidenceName, int evidenceID, string version, string publisher, int type)
        {
            int count;

            // Name, version and publisher are compared case-insensitively through ToUpper, and
            // type must match exactly. The row with evidenceID itself is excluded, so re-saving a
            // record under its own values does not count as a clash.
            count = (from x in Session.Query<InstallerEvidenceListModel>()
                     where x.Name.ToUpper() == evidenceName.ToUpper()
                     && x.InstallerEvidenceId != evidenceID
                     && x.Version.ToUpper() == version.ToUpper() 
                     && x.Publisher.ToUpper() == publisher.ToUpper()
                     && x.Type == type
                     select x).Count();

            // Any count of one or more returns true.
            if (count == 0)
            {
                return false;
            }

            return true;
        }

        public void AssignInstallerEvidenceToApplication(int[] evidenceIDs, int[] applicationIDs)
        {
            m_persistence.AssignEvidence(evidenceIDs, applicationIDs);
        }

        public void GetInstallerEvidenceGeneralInformation(int evidenceID, ApplicationEditModel model)
        {
            InstallerEvidenceListModel existingInstallerEvidence = (from x in Session.Query <InstallerEvidenceListModel>() where x.InstallerEvidenceId == evidenceID select x).FirstOrDefault();
            
            model.Publisher = existingInstallerEvidence.Publisher;
            // Name joins the name and version with a space; for example "Tool" and "2.0" give
            // "Tool 2.0".
            model.Name = existingInstallerEvidence.Name + " " + existingInstallerEvidence.Version;
            model.Version = existingInstallerEvidence.Version;
            model.Product = existingInstallerEvidence.Name;
        }

        public IEnumerable<InstallerEvidenceSearchModel> SearchForInstallerEvidence(string searchText)
        {
            // Search text is applied on top of the queryable allowed by the license check below.
            return new SearchQueryable<InstallerEvidenceSearchModel>(GetAccessibleEvidence(), searchText);
        }

        private IQueryable<InstallerEvidenceSearchModel> GetAccessibleEvidence()
        {
            // When the license check is false, all evidence is searchable. When it is true, only
            // rows with Matches greater than zero are returned.
            if (!Welrotec.LicenseManagement.License.CurrentLicense.HasFNMSProductAppRatLicenseOnly())
                return Session.Query<InstallerEvidenceSearchModel>();

            return Session.Query<InstallerEvidenceSearchModel>().Where(e => e.Matches > 0);
        }
    }
}
