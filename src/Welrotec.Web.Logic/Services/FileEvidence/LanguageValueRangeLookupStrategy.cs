extern alias GalveTixDatabaseAPI;
using Welrotec.Web.Core;
using Welrotec.Web.Core.Models;
using Welrotec.Web.Logic.Services.SystemSettings;
using GalveTix.Compliance.Data.API.Source;
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using System.Web.Mvc;

namespace Welrotec.Web.Logic.Services.FileEvidence
    {
    public class LanguageValueRangeLookupStrategy : ICustomValueRangeLookupStrategy
        {

        private IFileEvidenceService m_FileEvidenceService;

        public LanguageValueRangeLookupStrategy(IFileEvidenceService fileEvidenceService)
            {
            Ensure.ArgumentNotNull("fileEvidenceService", fileEvidenceService);
            m_FileEvidenceService = fileEvidenceService;
            }

        /// <summary>
        /// Flag indicating whether this instance supports the context free lookup.
        /// </summary>
        /// <value>
        /// <c>true</c> if supports context free lookup; otherwise, <c>false</c>.
        /// </value>
        public bool SupportsContextFreeLookup
            {
            get { return false; }
            }

        /// <summary>
        /// Lookups this instance.
        /// </summary>
        /// <returns></returns>
        public IList<KeyValuePair<object, string>> Lookup()
            {
            IList<KeyValuePair<object, string>> results = new List<KeyValuePair<object, string>>();


            var languages = MGSCultureInfo.GetAll();
            // Key is the LCID and the value is the name MGSCultureInfo.GetLanguageName returns for
            // it. One entry is made per culture from MGSCultureInfo.GetAll.
            results = languages.Select(lg => new KeyValuePair<object, string>(lg.LCID, MGSCultureInfo.GetLanguageName(lg.LCID))).ToList();

            return results;
            }

        /// <summary>
        /// Lookups the specified meta data.
        /// </summary>
        /// <param name="metadata">The meta data.</param>
        /// <returns></returns>
        public IList<KeyValuePair<object, string>> Lookup(ModelMetadata metadata)
            {
            // The metadata is ignored, so this returns the same list as the context-free lookup.
            return Lookup();
            }
        }
    }
