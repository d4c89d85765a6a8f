/*
 * Builds the document type choices the current user may pick. It takes the full DocumentType value
 * range from the static lookup and drops the file attachment, file location and URL types when the
 * security service disallows each of them. The remaining entries keep their original order, and
 * the metadata overload returns the same filtered list.
 */
using System.Linq;
using System.Collections.Generic;
using Welrotec.Web.Core;
using Welrotec.Web.Core.Models;
using GalveTix.Compliance.Database.API;
using static GalveTix.Compliance.Database.API.DocumentType;
using GalveTix.Compliance.Security.Common;
using System.Web.Mvc;
using Welrotec.Web.Logic.Services.Security;

namespace Welrotec.Web.Logic.Services.Documents
{
    internal class DocumentTypeRangeLookupStrategy : ICustomValueRangeLookupStrategy
    {
        private ISecurityService m_SecurityService;
        private IStaticValueRangeLookupStrategy m_StaticLookup;

        public DocumentTypeRangeLookupStrategy(IStaticValueRangeLookupStrategy staticLookup, ISecurityService securityService)
        {
            Ensure.ArgumentNotNull(nameof(staticLookup), staticLookup);
            m_StaticLookup = staticLookup;
            Ensure.ArgumentNotNull(nameof(securityService), securityService);
            m_SecurityService = securityService;
        }
        /// <summary>
        /// Reports false even though Lookup() itself needs no metadata; both overloads give the
        /// same result.
        /// </summary>
        public bool SupportsContextFreeLookup => false;

        public IList<KeyValuePair<object, string>> Lookup()
        {
            IList<KeyValuePair<object, string>> documentTypes = m_StaticLookup.Lookup(typeof(DocumentType), null, null);
            // Remove Document Types which the current user is not allowed to upload, i.e. FileAttachmentDoc and FileLocationDoc 
            // if the corresponding file/file location upload feature is disallowed, and UrlDoc if URL attachment is disallowed. 
            List<KeyValuePair<object, string>> filteredDocumentTypes = new List<KeyValuePair<object, string>>();
            foreach (KeyValuePair<object, string> documentType in documentTypes)
            {
                // Key is an object, so Equals against the boxed int matches only when the static
                // lookup supplies an int key of that value; each permission check runs only for an
                // entry of its own type.
                if (documentType.Key.Equals((int)DocumentTypes.FileAttachmentDoc) && !m_SecurityService.IsFileAttachmentAllowed())
                    continue;
                if (documentType.Key.Equals((int)DocumentTypes.FileLocationDoc) && !m_SecurityService.IsFileLocationAttachmentAllowed())
                    continue;
                if (documentType.Key.Equals((int)DocumentTypes.UrlDoc) && !m_SecurityService.IsURLAttachmentAllowed())
                    continue;
                // Entries are copied into a new list, so the list from the static lookup is left
                // unchanged.
                filteredDocumentTypes.Add(new KeyValuePair<object, string>(documentType.Key, documentType.Value));
            }
            return filteredDocumentTypes;
        }

        public IList<KeyValuePair<object, string>> Lookup(ModelMetadata metadata)
        {
            return Lookup();
        }
    }

}
