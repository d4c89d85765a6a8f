using Welrotec.Web.Core.Models;
using Welrotec.Web.Data.ViewModels;
using System;
using System.Collections.Generic;

namespace Welrotec.Web.Logic.Services.Documents
{
    /// <summary>
    /// Documents belong to an owner identified by a DocumentOwnerObjectType plus a nullable owner
    /// id. GetRelatedDocuments applies the unsaved changes over the stored list. GetDocumentFile
    /// looks the id up among historical versions when isHistoricalDocument is true, and among
    /// current documents otherwise. GetMaxAllowedDocumentFileSize gives the limit a file must fit
    /// before upload.
    /// </summary>
    public interface IDocumentsService : ILogicService, IDisposable
    {
        /// <summary>
        /// Gets the maximum size a file can have for upload
        /// </summary>
        /// <returns>Maximum upload file size</returns>
        int GetMaxAllowedDocumentFileSize();

        /// <summary>
        /// Adds the given collection of documents to the selected owner and owner id 
        /// </summary>
        /// <param name="model">Document Model with file information and changes made by the user</param>
        /// <param name="ObjectOwner">Document Owner Object Type </param>
        /// <param name="ObjectOwnerId">Document Ownder Object Id</param>
        /// <returns>Document Id</returns>
        int AddDocument(DocumentModel model, DocumentOwnerObjectType ObjectOwner, int? ObjectOwnerId);


        /// <summary>
        /// Gets the list of related documents and applies the changes to the given collection (ListChanges model).
        /// </summary>
        /// <param name="objectId">Document Owner Object Id</param>
        /// <param name="documentsChanges">Changes list: to be applied to the returned Related Documents list.</param>
        /// <param name="ownerType">Document Owner Object Type</param>
        /// <returns>Related Document Collection</returns>
        IEnumerable<DocumentListModel> GetRelatedDocuments(int? objectId, ListChanges<int, DocumentModel> documentsChanges, DocumentOwnerObjectType ownerType);

        /// <summary>
        /// Gets the list of all the document history for a specific document
        /// </summary>
        /// <param name="documentId">Id of the document for which the history is desired</param>
        /// <returns>History List Collection</returns>
        IEnumerable<DocumentHistoryListModel> GetDocumentHistory(int documentId);

        /// <summary>
        /// Gets the related document by Document id and History Id
        /// </summary>
        /// <param name="documentId">unique id of the record in DB</param>
        /// <param name="isHistoricalDocument">true if requested document is from history list else false</param>
        /// <returns>Related document model</returns>
        DocumentModel GetDocumentFile(int documentId, bool isHistoricalDocument);

        /// <summary>
        /// gets a single document
        /// </summary>
        /// <param name="documentId">document id</param>
        /// <returns>document</returns>
        DocumentModel GetDocument(int documentId);
    }
}
