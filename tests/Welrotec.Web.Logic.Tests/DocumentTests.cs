/*
 * Integration tests cover documents attached to contracts and the document type lookup. The Upload
 * helper adds a document from a byte payload with a description built from its name, and returns
 * the model holding its new ID. The first test attaches two such documents to a new contract, then
 * replaces one by an update that names the old document. It checks the listing, the current file,
 * the saved history and the size limit. The second test saves attachment options and then resolves
 * the type lookup by its type name through the MVC dependency resolver.
 */
using System.Linq;
using System.Web.Mvc;
using GalveTix.Compliance.Database.API;
using Welrotec.Web.Core.Models;
using Welrotec.Web.Data.ViewModels;
using Welrotec.Web.Data.ViewModels.SystemOptions;
using Welrotec.Web.Logic.Example;
using Welrotec.Web.Logic.Persistence;
using Welrotec.Web.Logic.Services;
using Xunit;

namespace Welrotec.Web.Logic.Tests
{
    public class DocumentTests
    {
        /// <summary>
        /// Rights passed to the request for the contract test, which both creates a contract and
        /// then modifies it.
        /// </summary>
        private static readonly string[] s_Rights = { "CMContracts_create", "CMContracts_modify" };

        [Fact]
        public void DocumentsAreAttachedToAContractListedReadWithTheirFileAndReplacedKeepingTheirHistory()
        {
            using (WebHost.BeginRequest("admin", s_Rights))
            {
                var documents = WebHost.Resolve<ILogic>().Documents;
                var strategy = WebHost.Resolve<ContractEditPersistenceStrategy>();
                DocumentModel terms = Upload("Terms.pdf", 1, 2, 3);
                DocumentModel prices = Upload("Prices.xlsx", 4, 5);
                Assert.Equal("About Prices.xlsx", documents.GetDocument(prices.DocumentID).DocumentDescription);
                ContractEditModel contract = strategy.LoadEmpty(ContractType.General);
                contract.ContractNo = "DOC-1";
                contract.DocumentChanges.Added.Add(terms);
                contract.DocumentChanges.Added.Add(prices);
                strategy.Save(contract);

                // OldDocumentId links the new upload to the document it replaces; after the save,
                // the old ID returns the new bytes and the former bytes sit in its history.
                DocumentModel newTerms = Upload("Terms.pdf", 9, 9);
                newTerms.OldDocumentId = terms.DocumentID;
                ContractEditModel loaded = strategy.Load(contract.ContractId);
                loaded.DocumentChanges.Updated.Add(newTerms);
                strategy.Save(loaded);

                // The names come back sorted, Prices.xlsx before Terms.pdf, and the replacement
                // adds no third entry to the contract.
                Assert.Equal(new[] { "Prices.xlsx", "Terms.pdf" }, documents.GetRelatedDocuments(contract.ContractId, new ListChanges<int, DocumentModel>(), DocumentOwnerObjectType.Contract).Select(d => d.Name));
                Assert.Equal(new byte[] { 9, 9 }, documents.GetDocumentFile(terms.DocumentID, false).DocumentFile);
                Assert.Equal("admin", documents.GetDocument(prices.DocumentID).User);
                DocumentHistoryListModel former = documents.GetDocumentHistory(terms.DocumentID).Single();
                // With true the file is read by a history ID, here the former bytes 1, 2, 3, while
                // false with the document ID gave the current bytes.
                Assert.Equal(new byte[] { 1, 2, 3 }, documents.GetDocumentFile(former.DocumentHistoryID, true).DocumentFile);
                // 4096 * 1024 is 4,194,304 bytes, the expected upload limit.
                Assert.Equal(4096 * 1024, documents.GetMaxAllowedDocumentFileSize());
            }
        }

        [Fact]
        public void TheDocumentTypeDropDownOffersTheKindsOfAttachmentThatTheOptionsAllow()
        {
            using (WebHost.BeginRequest("admin"))
            {
                WebHost.Resolve<ILogic>().Security.SaveAttachmentOptions(new SecurityOptionsModel { EnableAttachmentUpload = true, EnableAttachmentUrl = true });
                // The strategy is found by its full type name in the logic assembly; throwOnError
                // is true, so a missing type fails the test at once instead of yielding null.
                var types = (ICustomValueRangeLookupStrategy)DependencyResolver.Current.GetService(
                    typeof(ILogicService).Assembly.GetType("Welrotec.Web.Logic.Services.Documents.DocumentTypeRangeLookupStrategy", true));

                // With upload and URL both enabled, keys 1, 2 and 4 are expected; the keys are
                // boxed ints, hence the object array.
                Assert.Equal(new object[] { 1, 2, 4 }, types.Lookup().Select(t => t.Key));
            }
        }

        private static DocumentModel Upload(string name, params byte[] file)
        {
            // FileType is the text after the last dot, so Prices.xlsx gives xlsx, and DocumentSize
            // is the byte count, 2 for Prices.xlsx.
            var document = new DocumentModel { Name = name, DocumentDescription = "About " + name, DocumentTypeID = DocumentType.File, FileType = name.Split('.').Last(), DocumentSize = file.Length, DocumentFile = file };
            document.DocumentID = WebHost.Resolve<ILogic>().Documents.AddDocument(document, DocumentOwnerObjectType.Contract, null);
            return document;
        }
    }
}
