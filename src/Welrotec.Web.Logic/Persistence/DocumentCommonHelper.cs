/*
 * Turns a ListChanges set of document edits for one owner (asset, contract, software license,
 * purchase order, order detail or user) into document records. RelatedDocuments does not touch the
 * database: it returns DocumentInfo entries for added non-File documents and for every removed
 * document, which the caller persists. UpdateDocuments writes directly through
 * DatabaseLayer.Document: it saves every updated document and every added File document, whose
 * content already sits in a stored record under its DocumentID. The two methods therefore split
 * the Added list by DocumentType.File, and a caller needs both of them to apply every change.
 */
using System.Data;
using System.Linq;
using Welrotec.Web.Core.Models;
using Welrotec.Web.Data.ViewModels;
using GalveTix.Compliance;
using GalveTix.Compliance.Database.API;
using GalveTix.Database.API;

namespace Welrotec.Web.Logic.Persistence
{
    /// <summary>
    /// helps support CRUD operations on associated documents
    /// </summary>
    public class DocumentCommonHelper
    {
        /// <summary>
        /// Set by the constructor; only UpdateDocuments uses it, to read, remove and save
        /// documents.
        /// </summary>
        private IComplianceDatabaseLayer DatabaseLayer;

        public DocumentCommonHelper(IComplianceDatabaseLayer databaseLayer)
        {
            this.DatabaseLayer = databaseLayer;
        }

        /// <summary>
        /// ownerId must have a value for any of the six owner types handled by AssignObjectOwnerId,
        /// otherwise reading ownerId.Value throws. Updated entries are not returned here because
        /// UpdateDocuments handles them.
        /// </summary>
        public DocumentInfoCollection RelatedDocuments(ListChanges<int, DocumentModel> documentChanges, DocumentOwnerObjectType ObjectType, int? ownerId)
        {
            DocumentInfoCollection documents = new DocumentInfoCollection();
            DocumentInfo newDocument = null;
            
            // Add new documents
            foreach (DocumentModel newDocumentModel in documentChanges.Added.Where(m => m.DocumentTypeID != (int)DocumentType.File))  
            {
                newDocument = new DocumentInfo();
                // Added entries get ModifyState None and DocumentID -1, so they carry no existing
                // record ID. File-type additions are left out because they already have a stored
                // record and UpdateDocuments saves them.
                newDocument.ModifyState = DatabaseObject.ModifyStates.None;
                AssignObjectOwnerId(newDocument, ObjectType, ownerId);
                

                newDocument.DocumentTypeID = newDocumentModel.DocumentTypeID;
                newDocument.DocumentName = newDocumentModel.Name;
                newDocument.DocumentDescription = newDocumentModel.DocumentDescription;
                newDocument.UserName = ComplianceIdentity.UserName;
                newDocument.DocumentID = -1;

                documents.Add(newDocument);
            }

            // Delete existing documents
            foreach (DocumentModel existingDocumentModel in documentChanges.Removed)
            {
                newDocument = new DocumentInfo();
                AssignObjectOwnerId(newDocument, ObjectType, ownerId);

                // Removed entries of every type, File included, are marked Delete and keep their
                // existing DocumentID, which identifies the record to delete.
                newDocument.ModifyState = DatabaseObject.ModifyStates.Delete;
                newDocument.DocumentTypeID = existingDocumentModel.DocumentTypeID;
                newDocument.DocumentID = existingDocumentModel.DocumentID;

                documents.Add(newDocument);
            }

            return documents;
        }

        public void UpdateDocuments(ListChanges<int, DocumentModel> documentChanges, DocumentOwnerObjectType ObjectType, int? ownerId)
        {
            // Nothing is read or written when the change set reports no changes.
            if (documentChanges.HasChanges())
            {
                Document document = null;

                // Update existing documents
                foreach (DocumentModel documentModel in documentChanges.Updated)
                {
                    // Each updated document is built from the model rather than loaded, so every
                    // field comes from the model except the File content, which is copied in
                    // below.
                    document = new Document();
                    document.ModifyState = DatabaseObject.ModifyStates.Update;
                    AssignObjectOwnerId(document, ObjectType, ownerId);

                    document.DocumentTypeID = documentModel.DocumentTypeID;
                    document.DocumentName = documentModel.Name;
                    document.DocumentDescription = documentModel.DocumentDescription;
                    document.DocumentID = documentModel.DocumentID;
                    document.FileType = documentModel.FileType;

                    if (document.DocumentTypeID == (int)DocumentType.File)
                    {
                        // The model does not hold the file bytes or size, so they come from the
                        // stored record at the model's DocumentID. Example: DocumentID 57 with
                        // OldDocumentId 12 copies the content of 57, saves it as document 12 and
                        // removes record 57. With OldDocumentId 0, the update targets 57 itself.
                        Document oldDocument = DatabaseLayer.Document.GetByID(document.DocumentID);
                        document.DocumentFile = oldDocument.DocumentFile;
                        document.DocumentSize = oldDocument.DocumentSize;

                        // This will only carry a valid value, when a document of type 'File';
                        // the new document (document to be updated) will get an Id which was never used,
                        // while existing document will get an Id, which was being used last.

                        if (documentModel.OldDocumentId > 0)
                        {
                            document.DocumentID = documentModel.OldDocumentId;

                            // The removal runs before the save, after the content has been copied
                            // into document.
                            DatabaseLayer.Document.RemoveByID(oldDocument.DocumentID);
                        }
                    }

                    // The current user name is recorded on every document saved here.
                    document.UserName = ComplianceIdentity.UserName;

                    DatabaseLayer.Document.Save(document);
                }

                Document addDocument = null;
                Document oldDocument1 = null;

                // Add new documents
                foreach (DocumentModel newDocumentModel in documentChanges.Added.Where(m => m.DocumentTypeID == (int)DocumentType.File))
                {
                    addDocument = new Document();
                    // Added File documents are saved with ModifyState Update rather than as
                    // inserts, because their record already exists under DocumentID. The save
                    // fills in owner, name, description, file type and user.
                    addDocument.ModifyState = DatabaseObject.ModifyStates.Update;
                    AssignObjectOwnerId(addDocument, ObjectType, ownerId);

                    addDocument.DocumentTypeID = newDocumentModel.DocumentTypeID;
                    addDocument.DocumentName = newDocumentModel.Name;
                    addDocument.DocumentDescription = newDocumentModel.DocumentDescription;
                    addDocument.DocumentID = newDocumentModel.DocumentID;
                    addDocument.FileType = newDocumentModel.FileType;

                    if (addDocument.DocumentTypeID == (int)DocumentType.File)
                    {
                        // The content comes from that existing record so the save keeps the file
                        // bytes and size.
                        oldDocument1 = DatabaseLayer.Document.GetByID(addDocument.DocumentID);
                        addDocument.DocumentFile = oldDocument1.DocumentFile;
                        addDocument.DocumentSize = oldDocument1.DocumentSize;
                    }

                    addDocument.UserName = ComplianceIdentity.UserName;

                    DatabaseLayer.Document.Save(addDocument);
                }
            }   
        }

        /// <summary>
        /// Sets exactly one owner ID from ownerId, chosen by ObjectType. Example: Contract with
        /// ownerId 8 sets ContractID to 8. For any other type nothing is set and ownerId is not
        /// read, so a null ownerId is only accepted in that case.
        /// </summary>
        public void AssignObjectOwnerId(Document documentObject, DocumentOwnerObjectType ObjectType, int? ownerId)
        {
            switch (ObjectType)
            {
                case DocumentOwnerObjectType.Asset:
                    documentObject.AssetID = ownerId.Value;
                    break;

                case DocumentOwnerObjectType.Contract:
                    documentObject.ContractID = ownerId.Value;
                    break;

                case DocumentOwnerObjectType.SoftwareLicense:
                    documentObject.SoftwareLicenseID = ownerId.Value;
                    break;

                case DocumentOwnerObjectType.PurchaseOrder:
                    documentObject.PurchaseOrderID = ownerId.Value;
                    break;

                case DocumentOwnerObjectType.PurchaseOrderDetail:
                    documentObject.PurchaseOrderDetailID = ownerId.Value;
                    break;

                case DocumentOwnerObjectType.ComplianceUser:
                    documentObject.ComplianceUserID = ownerId.Value;
                    break;
                
                default:
                    break;
            }
        }

        /// <summary>
        /// Same mapping as the Document overload, applied to the DocumentInfo entries built by
        /// RelatedDocuments. When an owner type is added, update both overloads so they match.
        /// </summary>
        public void AssignObjectOwnerId(DocumentInfo documentObject, DocumentOwnerObjectType ObjectType, int? ownerId)
        {
            switch (ObjectType)
            {
                case DocumentOwnerObjectType.Asset:
                    documentObject.AssetID = ownerId.Value;
                    break;

                case DocumentOwnerObjectType.Contract:
                    documentObject.ContractID = ownerId.Value;
                    break;

                case DocumentOwnerObjectType.SoftwareLicense:
                    documentObject.SoftwareLicenseID = ownerId.Value;
                    break;

                case DocumentOwnerObjectType.PurchaseOrder:
                    documentObject.PurchaseOrderID = ownerId.Value;
                    break;

                case DocumentOwnerObjectType.PurchaseOrderDetail:
                    documentObject.PurchaseOrderDetailID = ownerId.Value;
                    break;

                case DocumentOwnerObjectType.ComplianceUser:
                    documentObject.ComplianceUserID = ownerId.Value;
                    break;

                default:
                    break;
            }
        }
    }
}
