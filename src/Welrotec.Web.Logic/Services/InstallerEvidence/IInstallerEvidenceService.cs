using System;
using System.Collections.Generic;
using Welrotec.Web.Core.Models;
using Welrotec.Web.Data.ViewModels;

namespace Welrotec.Web.Logic.Services.InstallerEvidence
{
    /// <summary>
    /// This mirrors the file evidence service, but GetApplications takes bare id changes with no
    /// change model. The duplicate check also matches on publisher and type rather than company,
    /// description and size.
    /// </summary>
    public interface IInstallerEvidenceService : ILogicService, IDisposable
    {
        /// <summary>
        /// Gets all installer evidence.
        /// </summary>
        /// <returns>List of all installer evidence.</returns>
        IEnumerable<InstallerEvidenceListModel> GetAllInstallerEvidence();

        /// <summary>
        /// Gets only ignored installer evidence.
        /// </summary>
        /// <returns>List of ignored installer evidence.</returns>
        IEnumerable<InstallerEvidenceListModel> GetIgnoredInstallerEvidence();

        /// <summary>
        /// Gets only inactive installer evidence.
        /// </summary>
        /// <returns>List of inactive installer evidence.</returns>
        IEnumerable<InstallerEvidenceListModel> GetInactiveInstallerEvidence();

        /// <summary>
        /// Gets only discovered installer evidence.
        /// </summary>
        /// <returns>List of discovered installer evidence.</returns>
        IEnumerable<InstallerEvidenceListModel> GetDiscoveredInstallerEvidence();

        /// <summary>
        /// Gets only unrecognized installer evidence.
        /// </summary>
        /// <returns>List of unrecognized installer evidence.</returns>
        IEnumerable<InstallerEvidenceListModel> GetUnrecognizedInstallerEvidence();

        /// <summary>
        /// Gets the installer evidence for editing.
        /// </summary>
        /// <param name="id">Id of the installer evidence to edit.</param>
        /// <returns>The installer evidence to edit.</returns>
        InstallerEvidencePropertiesModel GetInstallerEvidenceForEdit(Int32 id);

        /// <summary>
        /// Gets an empty installer evidence form.
        /// </summary>
        /// <returns>The empty installer evidence form.</returns>
        InstallerEvidencePropertiesModel GetEmptyInstallerEvidenceForEdit();

        /// <summary>
        /// Gets the list of applications, filtering out temporary and generic recognitions.
        /// </summary>
        /// <param name="id">Optional installer evidence id to indicate that we are resuming editing that installer evidence.</param>
        /// <param name="changes">The list of application changes to recover when resuming.</param>
        /// <returns>A list of applications to display, excluding any selected genernic or temporary applications.</returns>
        IEnumerable<EvidenceApplicationListModel> GetApplications(Int32? id, ListChanges<Int32> changes);

        /// <summary>
        /// Gets a list of computers the evidence was discovered on, for a given installer evidence id.
        /// </summary>
        /// <param name="id">The installer evidence id to find discoveries for.</param>
        /// <returns>A list of computers the evidence was discovered on.</returns>
        IEnumerable<InstallerEvidenceComputerListModel> GetComputers(Int32 id);

        /// <summary>
        /// Saves the evidence to the database.
        /// </summary>
        /// <param name="installerEvidence">The installer evidence to save.</param>
        void SaveEvidence(InstallerEvidencePropertiesModel installerEvidence);

        /// <summary>
        /// Deletes the installer evidence.
        /// </summary>
        /// <param name="evidenceIds">The ids of the evidence to delete.</param>
        void DeleteInstallerEvidence(IEnumerable<Int32> evidenceIds);

        /// <summary>
        /// Sets the supplied evidence as ignored.
        /// </summary>
        /// <param name="evidenceIds">The ids of the evidence to ignore.</param>
        void IgnoreEvidence(Int32[] evidenceIds);

        /// <summary>
        /// Removes recognitions from selected evidence and re-evaluates it, possibly assigning that evidence
        /// to another application.
        /// </summary>
        /// <param name="evidenceIds">The ids of the evidence record that will be unassigned.</param>
        void UnassignEvidence(Int32[] evidenceIds);

        /// <summary>
        /// Clears the ignored flag for an array of evidence ids.
        /// </summary>
        /// <param name="evidenceIds">The ids of the evidence record that will be recovered.</param>
        void RecoverEvidence(Int32[] evidenceIds);

        /// <summary>
        /// Checks whether the installer evidence is existing or not.
        /// </summary>
        /// <param name="evidenceName">Evidence name.</param>
        /// <param name="evidenceID">Evidence id.</param>
        /// <param name="version">Evidence Version.</param>
        /// <param name="publisher">Evidence Publisher.</param>
        /// <param name="type">Installer Evidence Type.</param>
        /// <returns>TRUE if installer evidence exists otherwise FALSE</returns>
        bool IsInstallerEvidenceNameExists(string evidenceName, Int32 evidenceID, string version, string publisher, Int32 type);

        /// <summary>
        /// Re-assigns installer evidence to application.
        /// </summary>
        /// <param name="evidenceIDs">Array of evidences to re-assign.</param>
        /// <param name="applicationIDs">Array of applications to which to re-assign evidence.</param>
        void AssignInstallerEvidenceToApplication(Int32[] evidenceIDs, Int32[] applicationIDs);

        /// <summary>
        /// Populate Installer Evidence General Informaton Grid.
        /// </summary>
        /// <param name="evidenceID">Evidence ID.</param>
        /// <param name="model">To Refill all grids without hitting query.</param>
        void GetInstallerEvidenceGeneralInformation(Int32 evidenceID, ApplicationEditModel model);

        /// <summary>
        /// Searches for the installer evidence.
        /// </summary>
        /// <param name="searchText">Text to search on which file name.</param>
        /// <returns>Return searched list containing ID, Name of evidence</returns>
        IEnumerable<InstallerEvidenceSearchModel> SearchForInstallerEvidence(string searchText);
    }
}
