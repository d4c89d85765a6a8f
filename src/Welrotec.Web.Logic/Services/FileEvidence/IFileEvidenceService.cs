using System;
using System.Collections.Generic;
using Welrotec.Web.Core.Models;
using Welrotec.Web.Data.ViewModels;

namespace Welrotec.Web.Logic.Services.FileEvidence
{
    /// <summary>
    /// The service is disposable, and the caller that obtains it must dispose it. GetApplications
    /// here takes changes keyed by application id that carry a FileEvidenceApplicationChangesModel.
    /// The installer evidence service takes bare id changes instead, so the two interfaces cannot
    /// be swapped.
    /// </summary>
    public interface IFileEvidenceService : ILogicService, IDisposable
    {
        /// <summary>
        /// Gets all file evidence.
        /// </summary>
        /// <returns>List of all file evidence.</returns>
        IEnumerable<FileEvidenceListModel> GetAllFileEvidence();

        /// <summary>
        /// Gets only ignored file evidence.
        /// </summary>
        /// <returns>List of ignored file evidence.</returns>
        IEnumerable<FileEvidenceListModel> GetIgnoredFileEvidence();

        /// <summary>
        /// Gets only inactive file evidence.
        /// </summary>
        /// <returns>List of inactive file evidence.</returns>
        IEnumerable<FileEvidenceListModel> GetInactiveFileEvidence();

        /// <summary>
        /// Gets only discovered file evidence.
        /// </summary>
        /// <returns>List of discovered file evidence.</returns>
        IEnumerable<FileEvidenceListModel> GetDiscoveredFileEvidence();

        /// <summary>
        /// Gets only unrecognized file evidence.
        /// </summary>
        /// <returns>List of unrecognized file evidence.</returns>
        IEnumerable<FileEvidenceListModel> GetUnrecognizedFileEvidence();

        /// <summary>
        /// Gets the file evidence for editing.
        /// </summary>
        /// <param name="id">Id of the file evidence to edit.</param>
        /// <returns>The file evidence to edit.</returns>
        FileEvidencePropertiesModel GetFileEvidenceForEdit(Int32 id);

        /// <summary>
        /// Gets an empty file evidence form.
        /// </summary>
        /// <returns>The empty file evidence form.</returns>
        FileEvidencePropertiesModel GetEmptyFileEvidenceForEdit();

        /// <summary>
        /// Gets the list of applications, filtering out temporary and generic recognitions.
        /// </summary>
        /// <param name="id">Optional file evidence id to indicate that we are resuming editing that file evidence.</param>
        /// <param name="applications">The list of application changes to recover when resuming.</param>
        /// <returns>A list of applications to display, excluding any selected genernic or temporary applications.</returns>
        IEnumerable<EvidenceApplicationListModel> GetApplications(Int32? id, ListChanges<Int32, FileEvidenceApplicationChangesModel> applications);

        /// <summary>
        /// Gets a list of computers the evidence was discovered on, for a given file evidence id.
        /// </summary>
        /// <param name="id">The file evidence id to find discoveries for.</param>
        /// <returns>A list of computers the evidence was discovered on.</returns>
        IEnumerable<FileEvidenceComputerListModel> GetComputers(Int32 id);

        /// <summary>
        /// Saves the evidence to the database.
        /// </summary>
        /// <param name="fileEvidence">The file evidence to save.</param>
        void SaveEvidence(FileEvidencePropertiesModel fileEvidence);

        /// <summary>
        /// Deletes the file evidence.
        /// </summary>
        /// <param name="evidenceIds">The ids of the evidence to delete.</param>
        void DeleteFileEvidence(IEnumerable<Int32> evidenceIds);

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
        /// Checks whether the file evidence is existing or not.
        /// </summary>
        /// <param name="evidenceName">Evidence name.</param>
        /// <param name="evidenceID">Evidence id.</param>
        /// <param name="version">Evidence Version.</param>
        /// <param name="company">Evidence Company.</param>
        /// <param name="description">Evidence Description.</param>
        /// <param name="size">Evidence Size.</param>
        /// <returns>TRUE if file evidence exists otherwise FALSE</returns>
        bool IsFileEvidenceNameExists(string evidenceName, Int32 evidenceID, string version, string company, string description, Int64? size);

        /// <summary>
        /// Re-assigns file evidence to application.
        /// </summary>
        /// <param name="evidenceIDs">Array of evidences to re-assign.</param>
        /// <param name="applicationIDs">Array of applications to which to re-assign evidence.</param>
        void AssignFileEvidenceToApplication(Int32[] evidenceIDs, Int32[] applicationIDs);

        /// <summary>
        /// Populate File Evidence General Informaton Grid.
        /// </summary>
        /// <param name="evidenceID">Evidence ID.</param>
        /// <param name="model">To Refill all grids without hitting query.</param>
        void GetFileEvidenceGeneralInformation(Int32 evidenceID, ApplicationEditModel model);

        /// <summary>
        /// Searches for file evidence.
        /// </summary>
        /// <param name="searchText">Text to search on which file name.</param>
        /// <returns>Return searched list containing ID, Name of evidence</returns>
        IEnumerable<FileEvidenceSearchModel> SearchForFileEvidence(string searchText);
    }
}
