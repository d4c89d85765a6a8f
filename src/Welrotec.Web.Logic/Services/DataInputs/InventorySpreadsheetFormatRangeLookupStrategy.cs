using System;
using System.Collections.Generic;
using System.Linq;

using GalveTix.Compliance.Database.API;

using Welrotec.Web.Core.Models;

namespace Welrotec.Web.Logic.Services.DataInputs
{
    /// <summary>
    /// Custom lookup strategy for spreadsheet file format values. Excludes the unknown format.
    /// Also orders the file formats alphabetically.
    /// </summary>
    internal class InventorySpreadsheetFormatRangeLookupStrategy : ICustomValueRangeLookupStrategy
    {
        private IResourceValueRangeLookupStrategy _resourceLookup;

        public InventorySpreadsheetFormatRangeLookupStrategy(IResourceValueRangeLookupStrategy resourceLookup)
        {
            _resourceLookup = resourceLookup;
        }

        #region ICustomValueRangeLookupStrategy Members

        /// <summary>
        /// A flag indicating that the enum lookup strategy supports context free lookup
        /// </summary>
        public bool SupportsContextFreeLookup { get { return true; } }

        /// <summary>
        /// Performs the lookup and any expensive database caching work that may be required
        /// </summary>
        /// <returns></returns>
        public IList<KeyValuePair<object, string>> Lookup()
        {
            // Unknown is removed before sorting. Sorting by display text under the current culture
            // means the order can differ between request cultures. Each key must unbox as int for
            // the comparison.
            var lookedUp = _resourceLookup.LookupForEnum(typeof(SpreadsheetFileFormat))
                                          .Where(kvp => (int)kvp.Key != (int)SpreadsheetFileFormat.Unknown)
                                          .OrderBy(kvp => kvp.Value, StringComparer.CurrentCulture)
                                          .ToList();

            return lookedUp;
        }

        /// <summary>
        /// A metadata-based signature for the lookup.
        /// </summary>
        /// <param name="metadata"></param>
        /// <returns></returns>
        public IList<KeyValuePair<object, string>> Lookup(System.Web.Mvc.ModelMetadata metadata)
        {
            // The metadata is ignored, so this returns the same list as the context-free lookup.
            return Lookup();
        }

        #endregion
    }
}
