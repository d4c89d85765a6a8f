using Welrotec.Web.Core;
using Welrotec.Web.Core.Models;
using System.Collections.Generic;
using System.Web.Mvc;

namespace Welrotec.Web.Logic.Services.Assets
{
    /// <summary>
    /// A class that provides the implementation for looking up and generating a value range to be used when rendering
    /// a &lt;select/&gt; drop down list.
    /// </summary>
    public class ManagedAssetTypeRangeLookupStrategy : ICustomValueRangeLookupStrategy
    {
        private IAssetService m_AssetsService;

        /// <summary>
        /// Creates a new instance of the <see cref="ManagedAssetTypeRangeLookupStrategy"/> class.
        /// </summary>
        /// <param name="assetsService">A <see cref="IAssetService"/> instance.</param>
        public ManagedAssetTypeRangeLookupStrategy(IAssetService assetsService)
        {
            Ensure.ArgumentNotNull("assetsService", assetsService);

            m_AssetsService = assetsService;
        }

        /// <summary>
        /// Gets a value indicating whether to indicate if the resource can perform context-less lookup.
        /// </summary>
        public bool SupportsContextFreeLookup
        {
            // Always true, so callers may use the parameterless Lookup without model context.
            get { return true; }
        }

        /// <summary>
        /// Gets a collection of value range.
        /// </summary>
        /// <returns>An enumeration of value range.</returns>
        public IList<KeyValuePair<object, string>> Lookup()
        {
            // Passes true where AssetTypeRangeLookupStrategy passes null; that argument is the
            // only difference between the two classes.
            return m_AssetsService.GetAssetTypes(true);
        }

        /// <summary>
        /// Gets a collection of value range bound to the specified <paramref name="metadata"/>.
        /// </summary>
        /// <returns>An enumeration of value range.</returns>
        public IList<KeyValuePair<object, string>> Lookup(ModelMetadata metadata)
        {
            // The metadata is ignored, so bound and context-free lookups return the same list.
            return Lookup();
        }
    }
}
