using System.Collections.Generic;
using System.Linq;
using System.Web.Mvc;
using Welrotec.Web.Core;
using Welrotec.Web.Core.Models;

namespace Welrotec.Web.Logic.Services.Assets
{
    /// <summary>
    /// Context free list of unmanaged asset types for the import file type drop down. The metadata
    /// is never read.
    /// </summary>
    public class UnmanagedAssetTypeRangeLookupStrategy : ICustomValueRangeLookupStrategy
    {
        private IAssetService m_AssetsService;

        public UnmanagedAssetTypeRangeLookupStrategy(IAssetService assetsService)
        {
            Ensure.ArgumentNotNull("assetsService", assetsService);
            m_AssetsService = assetsService;
        }

        /// <summary>
        /// Lookup with unmanaged asset type will not be dependent to any other model.
        /// </summary>
        public bool SupportsContextFreeLookup
        {
            get
            {
                return true;
            }
        }

        public IList<KeyValuePair<object, string>> Lookup()
        {
            // This is the same service call SimilarAssetTypeRangeLookupStrategy makes, with the
            // managed state fixed to false.
            return m_AssetsService.GetAssetTypes(false);
        }
        /// <summary>
        /// Lookup for uppload import file select unmanaged type
        /// </summary>
        public IList<KeyValuePair<object, string>> Lookup(ModelMetadata metadata)
        {
            return Lookup();
        }
    }
}
