/*
 * Manages file evidence records: list and grid reads query the inherited Session, and every change
 * (save, delete, ignore, unassign, recover, assign) is passed to the injected persistence
 * strategy. The grids tied to one evidence item first point the session at a table-valued database
 * function with the evidence id and then query it, so the override must be set before the matching
 * Query call. Edit models come from the strategy as well, either loaded by id or empty for a new
 * record.
 */
using Welrotec.Web.Data.ViewModels;
using GalveTix.Compliance.Common;
using GalveTix.Compliance.Database.API;
using System;
using System.Collections.Generic;
using System.Linq;
using Welrotec.Web.Core;
using Welrotec.Web.Core.Models;
using Welrotec.Web.Logic.Persistence;
using GalveTix.Compliance.Data.API;
using GalveTix.Compliance.Logic.Core.API;
using GalveTix.Compliance.Logic.Core.Impl;
using Welrotec.Web.Core.Persistence;

namespace Welrotec.Web.Logic.Services.FileEvidence
{
    public class FileEvidenceService : LogicServiceBase<IFileEvidenceService>, IFileEvidenceService
    {
        /// <summary>
        /// Receives every write made by this service and supplies the edit models; it is set once
        /// in the constructor.
        /// </summary>
        private FileEvidencePersistenceStrategy m_persistence;

        public FileEvidenceService(IComplianceDatabaseLayer databaseLayer, FileEvidencePersistenceStrategy persistence)
            : base(databaseLayer)
        {
            Ensure.ArgumentNotNull("persistence", persistence);
            this.m_persistence = persistence;
        }

        /// <summary>
        /// Get the file evidence properties model for update.
        /// </summary>
        public FileEvidencePropertiesModel GetFileEvidenceForEdit(int id)
        {
            FileEvidencePropertiesModel model = null;

            model = m_persistence.Load(id);
            return model;
        }

        public FileEvidencePropertiesModel GetEmptyFileEvidenceForEdit()
        {
            return m_persistence.LoadEmpty();
        }

        /// <summary>
        ///  Get all file evidence.
        /// </summary>
        public IEnumerable<FileEvidenceListModel> GetAllFileEvidence()
        {
            return Session.Query<FileEvidenceListModel>();
        }


        public IEnumerable<EvidenceApplicationListModel> GetApplications(int? id, ListChanges<int, FileEvidenceApplicationChangesModel> changes)
        {
            // pass in the changes, then override the table name using the evidence id
            Session.SetChangesTableFunction<EvidenceApplicationListModel, int, FileEvidenceApplicationChangesModel>("dbo.Grid_ApplicationListModelByFileEvidence({0}, @Changes)", changes, id);
            // This query reads from the function registered just above, with the pending
            // application changes as @Changes and the id filling {0}; a null id is passed through
            // as it is.
            return Session.Query<EvidenceApplicationListModel>();
        }

        public IEnumerable<FileEvidenceComputerListModel> GetComputers(int id)
        {
            // The id fills the {0} placeholder, so the computer grid is limited to machines linked
            // to this evidence item.
            Session.OverrideTableName<FileEvidenceComputerListModel>("dbo.Grid_ComputerListModelByFileEvidence({0})", id);
            return Session.Query<FileEvidenceComputerListModel>();
        }

        public void SaveEvidence(FileEvidencePropertiesModel fileEvidence)
        {
            m_persistence.Save(fileEvidence);
        }

        public void DeleteFileEvidence(IEnumerable<int> evidenceIds)
        {
            //we don't actually want to delete file evidence if it has been updated from the ARL
            int[] idsToDelete = Session.Query<FileEvidenceInfo>().Where(fei => evidenceIds.Contains(fei.FileEvidenceID) && !fei.UpdatedByARL).Select(fei => fei.FileEvidenceID).ToArray();

            // The ids come from matching rows, not from the input. For example, if ids {3, 5} are
            // passed and 5 was updated from the ARL, only {3} reaches DeleteMultiple. If every id
            // is excluded or none match, the strategy is not called.
            if (idsToDelete.Count() > 0)
            {
                m_persistence.DeleteMultiple(idsToDelete);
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

        public IEnumerable<FileEvidenceListModel> GetIgnoredFileEvidence()
        {
            return Session.Query<FileEvidenceListModel>().Where(m => m.Ignored == true);
        }


        public IEnumerable<FileEvidenceListModel> GetInactiveFileEvidence()
        {
            // Ignored evidence is left out here even when its status is Inactive, so it appears
            // only in the ignored list.
            return Session.Query<FileEvidenceListModel>().Where(m => m.Ignored == false && m.StatusId == (int)GalveTix.Compliance.Database.API.FileEvidenceStatus.Inactive);
        }

        public IEnumerable<FileEvidenceListModel> GetDiscoveredFileEvidence()
        {
            return Session.Query<FileEvidenceListModel>().Where(m => m.Ignored == false && m.StatusId == (int)GalveTix.Compliance.Database.API.FileEvidenceStatus.Discovered);
        }

        public IEnumerable<FileEvidenceListModel> GetUnrecognizedFileEvidence()
        {
            // This is a subset of the discovered list, narrowed to items not assigned to any
            // application.
            return Session.Query<FileEvidenceListModel>().Where(m => m.Ignored == false && m.Assigned == false && m.StatusId == (int)GalveTix.Compliance.Database.API.FileEvidenceStatus.Discovered);
        }


        public bool IsFileEvidenceNameExists(string evidenceName, int evidenceID, string version, string company, string description, long? size)
        {

            // Name, version, company and description are compared case-insensitively by
            // upper-casing both sides. The record with the given id is skipped, so an item being
            // edited does not count as its own duplicate. Sizes match when they are equal or when
            // both are null.
            var testFileEvidence = Session.Query<FileEvidenceListModel>().Where(x => x.Name.ToUpper() == evidenceName.ToUpper() &&
                x.FileEvidenceId != evidenceID && x.Version.ToUpper() == version.ToUpper() && x.Company.ToUpper() == company.ToUpper()
                && x.Description.ToUpper() == description.ToUpper() && (x.Size == size || (x.Size == null && size == null))).Count();

            // True means another record already has the same name, version, company, description
            // and size.
            if (testFileEvidence == 0)
            {
                return false; // Only if the same name doesn't exist in the database the app can be saved. 
            }
            else
            {
                return true;
            }
        }

        public void AssignFileEvidenceToApplication(int[] evidenceIDs, int[] applicationIDs)
        {
            m_persistence.AssignEvidence(evidenceIDs, applicationIDs);
        }

        public void GetFileEvidenceGeneralInformation(int evidenceID, ApplicationEditModel model)
        {
            var evm = Session.Query<FileEvidenceListModel>().Where(x => x.FileEvidenceId == evidenceID).FirstOrDefault();
            // Fills the caller's model in place and returns nothing. For example, name "Editor"
            // with version "2.1" gives the model name "Editor 2.1".
            model.Publisher = evm.Company;
            model.Version = evm.Version;
            model.Name = evm.Name + " " + evm.Version;
        }


        public IEnumerable<FileEvidenceSearchModel> SearchForFileEvidence(string searchText)
        {
            // Wraps the full search-model query together with the search text, and the wrapper
            // applies that text when it is enumerated.
            return new SearchQueryable<FileEvidenceSearchModel>(Session.Query<FileEvidenceSearchModel>(), searchText);
        }

    }

}
