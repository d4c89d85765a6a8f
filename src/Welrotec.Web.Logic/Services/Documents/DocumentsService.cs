/*
 * Stores and reads documents attached to owning objects. AddDocument copies a DocumentModel into a
 * database Document, stamps the current identity's user name, links an owner when an ID is given,
 * and saves it. The read methods copy database record fields back into a DocumentModel. The grid
 * methods first point the shared Session at a grid source by overriding the table name, then query
 * it. That is why the override must come before each Query call. The upload size limit is read
 * from the web configuration.
 */
extern alias GalveTixDatabaseAPI;
using Welrotec.Web.Core;
using Welrotec.Web.Core.Models;
using Welrotec.Web.Data.ViewModels;
using Welrotec.Web.Logic.Configuration;
using Welrotec.Web.Logic.Persistence;
using Welrotec.Web.Logic.Services.SystemSettings;
using GalveTix.Compliance.Database.API;
using GalveTix.Compliance.Security.Common;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using System.Security.Principal;
using System.Web.Configuration;
using System.Web.Security;


namespace Welrotec.Web.Logic.Services.Documents
{
    /// <summary>
    /// Document Service that is used to Add/Edit/Remove Documents of the selected Workflow.
    /// </summary>
    public class DocumentsService : LogicServiceBase<IDocumentsService>, IDocumentsService
    {
        private ISystemSettingsService m_SettingsService;

        /// <param name="databaseLayer"></param>
        public DocumentsService(IComplianceDatabaseLayer databaseLayer, ISystemSettingsService settingsService)
            : base(databaseLayer)
        {
            Ensure.ArgumentNotNull("settingsService", settingsService);
            m_SettingsService = settingsService;
        }

        /// <summary>
        /// Gets the max allowed document file size.
        /// </summary>
        /// <returns></returns>
        public int GetMaxAllowedDocumentFileSize()
        {
            // Default of 4096 KB, which is 4,194,304 bytes. It is returned when no location
            // matches or the matching location has no httpRuntime section.
            int size = 4096 * 1024;
            var webConfiguration = WebConfigurationManager.OpenWebConfiguration("~");
            // Every location element is scanned. If more than one has the upload path, the last
            // match with an httpRuntime section sets the size.
            foreach ( System.Configuration.ConfigurationLocation loc in webConfiguration.Locations )
            {
                if (loc.Path == "Documents/UploadDocument")
                {
                    var otherWebConfiguration = loc.OpenConfiguration();
                    var runtimeSection = otherWebConfiguration.GetSection("system.web/httpRuntime");
                    if (runtimeSection != null)
                    {
                        var httpRuntimeSection = runtimeSection as System.Web.Configuration.HttpRuntimeSection;
                        if (httpRuntimeSection != null)
                        {
                            // MaxRequestLength is in kilobytes, so it is converted to bytes. For
                            // example, 8192 gives 8,388,608.
                            size = httpRuntimeSection.MaxRequestLength * 1024;
                        }
                    }
                }
            }
            return size;
        }

        /// <summary>
        /// Adds the document.
        /// </summary>
        /// <param name="model">The model.</param>
        /// <param name="ObjectOwner">The object owner.</param>
        /// <param name="ObjectOwnerId">The object owner id.</param>
        /// <returns></returns>
        public int AddDocument(DocumentModel model, DocumentOwnerObjectType ObjectOwner, int? ObjectOwnerId)
        {
            DocumentCommonHelper helper = new DocumentCommonHelper(DatabaseLayer);
            int documentID = 0;
            GalveTix.Compliance.Database.API.Document doc = new GalveTix.Compliance.Database.API.Document();

            doc.DocumentFile = model.DocumentFile;
            doc.DocumentTypeID = model.DocumentTypeID;
            doc.DocumentName = model.Name;
            doc.DocumentDescription = model.DocumentDescription;
            doc.FileType = model.FileType;
            // DocumentSize must be set on the model. Reading Value on a null nullable throws
            // InvalidOperationException.
            doc.DocumentSize = model.DocumentSize.Value;
            // The author is taken from the ambient compliance identity, not from the model.
            doc.UserName = GalveTix.Compliance.ComplianceIdentity.UserName;
            doc.ModifyState = GalveTix.Database.API.DatabaseObject.ModifyStates.Unmodified;
            doc.DocumentID = 0;

            // Without an owner ID, the document is saved with no owner link at all, whatever
            // ObjectOwner says.
            if (ObjectOwnerId.HasValue)
            {
                helper.AssignObjectOwnerId(doc, ObjectOwner, ObjectOwnerId);
            }

            // The ID returned by Save is passed straight back to the caller.
            documentID = DatabaseLayer.Document.Save( doc );
            return documentID;
        }

        /// <summary>
        /// Gets the related documents and changes. Use Delta to update the cache.
        /// </summary>
        /// <param name="objectId">The object id.</param>
        /// <param name="documentsChanges">The documents changes.</param>
        /// <param name="ownerType">Type of the owner.</param>
        /// <returns></returns>
        public IEnumerable<DocumentListModel> GetRelatedDocuments(int? objectId, ListChanges<int, DocumentModel> documentsChanges, DocumentOwnerObjectType ownerType)
        {
            // The pending, unsaved list changes are serialized to XML and passed with the object
            // ID, the user name and the owner type name. This lets the grid function combine them
            // with the stored rows.
            string xmlString = documentsChanges.ToXml();
            // Enum.GetName yields null for a value that isn't defined in DocumentOwnerObjectType.
            string objectTypeName = Enum.GetName(typeof(DocumentOwnerObjectType), ownerType);
            // The override stays on the Session for DocumentListModel, and the following Query
            // reads from this parameterised function.
            Session.OverrideTableName<DocumentListModel>("dbo.Grid_RelatedDocuments({0},{1},{2},{3})",
                                                         objectId, GalveTix.Compliance.ComplianceIdentity.UserName, objectTypeName,  xmlString);

            return Session.Query<DocumentListModel>();
        }

        /// <summary>
        /// Gets the document history.
        /// </summary>
        /// <param name="documentId">The document id.</param>
        /// <returns></returns>
        public IEnumerable<DocumentHistoryListModel> GetDocumentHistory(int documentId)
        {
            Session.OverrideTableName<DocumentHistoryListModel>("Grid_DocumentHistory");
            // Rows are limited to the requested document, with the highest history ID first.
            var model = Session.Query<DocumentHistoryListModel>().Where(m => m.DocumentID == documentId).OrderByDescending(m => m.DocumentHistoryID);
            return model;
        }

        /// <summary>
        /// Gets the document file.
        /// </summary>
        /// <param name="documentId">The document id.</param>
        /// <param name="isHistoricalDocument">If set to <c>true</c> [is historical document].</param>
        /// <returns></returns>
        public DocumentModel GetDocumentFile(int documentId, bool isHistoricalDocument)
        {
            DocumentModel model = new DocumentModel();
            // When historical, documentId is looked up as a DocumentHistory record ID. The model's
            // DocumentID is then taken from that record, so it can differ from the argument.
            if (isHistoricalDocument)
            {
                GalveTix.Compliance.Database.API.DocumentHistory docHistory = DatabaseLayer.DocumentHistory.GetByID(documentId);
                model.DocumentID = docHistory.DocumentID;
                model.Name = docHistory.DocumentName;
                model.DocumentDescription = docHistory.DocumentDescription;
                model.DocumentTypeID = docHistory.DocumentTypeID;
                model.DocumentSize = docHistory.DocumentSize;
                model.FileType = docHistory.FileType;
                model.DocumentDate = docHistory.AttachDate;
                model.DocumentFile = docHistory.DocumentFile;
                model.User = docHistory.UserName;
            }
            else
            {
                GalveTix.Compliance.Database.API.Document doc = DatabaseLayer.Document.GetByID(documentId);
                model.DocumentID = doc.DocumentID;
                model.Name = doc.DocumentName;
                model.DocumentDescription = doc.DocumentDescription;
                model.DocumentTypeID = doc.DocumentTypeID;
                model.DocumentSize = doc.DocumentSize;
                model.FileType = doc.FileType;
                model.DocumentDate = doc.AttachDate;
                model.DocumentFile = doc.DocumentFile;
                model.User = doc.UserName;
            }
            return model;
        }

        /// <summary>
        /// Gets the document. This method is used to show the details of the selected Document.
        /// </summary>
        /// <param name="documentId">The document id.</param>
        /// <returns></returns>
        public DocumentModel GetDocument(int documentId)
        {
            // This matches the non-historical branch of GetDocumentFile but leaves DocumentFile
            // unset, so the file content isn't copied into the model.
            DocumentModel model = new DocumentModel();
            GalveTix.Compliance.Database.API.Document doc = DatabaseLayer.Document.GetByID(documentId);
            model.DocumentID = doc.DocumentID;
            model.Name = doc.DocumentName;
            model.DocumentDescription = doc.DocumentDescription;
            model.DocumentTypeID = doc.DocumentTypeID;
            model.DocumentSize = doc.DocumentSize;
            model.FileType = doc.FileType;
            model.DocumentDate = doc.AttachDate;
            model.User = doc.UserName;

            return model;
        }
        
    }
}
