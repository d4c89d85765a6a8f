// Stand-in for the product's SQL Server compliance database (part of the database stand-in in
// stubs/ComplianceDatabase): the table functions of the documents attached to objects and of their history.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using GalveTix.Compliance.Database.API;
using GalveTix.Database.Xpo;
using Welrotec.Web.Data.ViewModels;

namespace GalveTix.Compliance.Database.Impl.API
{
    public static partial class ComplianceDatabase
    {
        private static void RegisterDocuments()
        {
            // The documents of the object (argument 0) of the owner type (argument 2), less those that the unsaved
            // changes (argument 3) remove, with the uploaded documents that they add.
            XpoSession.RegisterTableFunction("dbo.Grid_RelatedDocuments", (session, args) =>
            {
                int? ownerID = args[0] == null ? (int?)null : Convert.ToInt32(args[0]);
                Func<Document, int> owner = OwnerIDOf((string)args[2]);
                XElement changes = XElement.Parse((string)args[3]);
                Func<string, HashSet<int>> keys = change => new HashSet<int>(changes.Elements(change).Select(e => (int)e.Attribute("DocumentID")));
                HashSet<int> added = keys("added");
                HashSet<int> removed = keys("removed");
                return session.Query<Document>().ToList()
                    .Where(d => (ownerID.HasValue && owner(d) == ownerID.Value || added.Contains(d.DocumentID)) && !removed.Contains(d.DocumentID))
                    .OrderBy(d => d.DocumentName).Select(d => new DocumentListModel
                    {
                        DocumentID = d.DocumentID,
                        Name = d.DocumentName,
                        DocumentDescription = d.DocumentDescription,
                        DocumentTypeID = d.DocumentTypeID,
                        FileType = d.FileType,
                        DocumentSize = d.DocumentSize,
                        DocumentDate = d.AttachDate,
                        User = d.UserName
                    }).ToList();
            });
            XpoSession.RegisterTableFunction("Grid_DocumentHistory", (session, args) => session.Query<DocumentHistory>().ToList().Select(h => new DocumentHistoryListModel
            {
                DocumentHistoryID = h.DocumentHistoryID,
                DocumentID = h.DocumentID,
                Name = h.DocumentName,
                DocumentSize = h.DocumentSize,
                DocumentDate = h.AttachDate,
                User = h.UserName
            }).ToList());
        }

        /// <summary>
        /// The column of a document that holds the ID of its owner of the type named.
        /// </summary>
        private static Func<Document, int> OwnerIDOf(string ownerType)
        {
            switch (ownerType)
            {
                case "Asset":
                    return d => d.AssetID;
                case "ComplianceUser":
                    return d => d.ComplianceUserID;
                case "Contract":
                    return d => d.ContractID;
                case "PurchaseOrder":
                    return d => d.PurchaseOrderID;
                case "PurchaseOrderDetail":
                    return d => d.PurchaseOrderDetailID;
                default:
                    return d => d.SoftwareLicenseID;
            }
        }
    }
}
