/*
 * Declares the access evidence service: several list queries that all return
 * AccessEvidenceListModel sequences, lookups for editing and searching, and commands that act on
 * arrays of evidence ids at once.
 */
using Welrotec.Web.Core.Models;
using Welrotec.Web.Data.ViewModels;
using System.Collections.Generic;

namespace Welrotec.Web.Logic.Services.AccessEvidence
{
    public interface IAccessEvidenceService : ILogicService
    {
        IEnumerable<AccessEvidenceListModel> GetAllAccessEvidence();

        IEnumerable<AccessEvidenceListModel> GetIgnoredAccessEvidence();

        IEnumerable<AccessEvidenceListModel> GetInactiveAccessEvidence();

        IEnumerable<AccessEvidenceListModel> GetDiscoveredAccessEvidence();
        IEnumerable<AccessEvidenceListModel> GetUnrecognizedAccessEvidence();

        IEnumerable<AccessEvidenceComputerListModel> GetComputers(int id);

        AccessEvidencePropertiesModel GetAccessEvidenceForEdit(int id);

        IEnumerable<AccessEvidenceSearchModel> SearchForAccessEvidence(string searchText);

        AccessEvidencePropertiesModel GetEmptyAccessEvidenceForEdit();

        void UnassignEvidence(int[] evidenceIds);

        void AssignAccessEvidenceToApplication(int[] evidenceIDs, int[] applicationIDs);

        /// <summary>
        /// The id is nullable and comes paired with a ListChanges of int keys, the same pairing the
        /// application and asset services use for their related-item queries.
        /// </summary>
        IEnumerable<AccessEvidenceApplicationListModel> GetApplications(int? id, ListChanges<int> changes);
        bool IsAccessEvidenceNameExists(string evidenceName, int evidenceID, string version, string publisher, string edition);

        void SaveEvidence(AccessEvidencePropertiesModel accessEvidence);

        void RecoverEvidence(int[] evidenceIds);
        void IgnoreEvidence(int[] evidenceIds);
        /// <summary>
        /// Returns void, so its output reaches the caller only through the ApplicationEditModel
        /// passed in.
        /// </summary>
        void GetAccessEvidenceGeneralInformation(int evidenceID, ApplicationEditModel model);
    }
}
