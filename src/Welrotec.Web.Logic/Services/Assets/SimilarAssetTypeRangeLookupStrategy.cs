using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.Mvc;
using Welrotec.Web.Core;
using Welrotec.Web.Core.Models;

namespace Welrotec.Web.Logic.Services.Assets
{
    /// <summary>
    /// Lists the asset types that share the managed state of the asset type id held in the model.
    /// </summary>
    public class SimilarAssetTypeRangeLookupStrategy : ICustomValueRangeLookupStrategy
    {
        private IAssetService m_AssetsService;

        public SimilarAssetTypeRangeLookupStrategy(IAssetService assetsService)
        {
            Ensure.ArgumentNotNull("assetsService", assetsService);
            m_AssetsService = assetsService;
        }

        public bool SupportsContextFreeLookup
        {
            get
            {
                return false;
            }
        }

        public IList<KeyValuePair<object, string>> Lookup()
        {
            //When we are not depended to any condition
            throw new NotImplementedException();
        }
        /// <summary>
        /// Lookup for the asset types with the same managed state as the current asset type.
        /// </summary>
        public IList<KeyValuePair<object, string>> Lookup(ModelMetadata metadata)
        {
            //when model is dependent to other model.
            var assetTypeID = (int)(metadata.Model);

            // metadata.Model was unboxed to int above, so a null or non-int model throws before
            // the service is called.
            var assetTypes = m_AssetsService.GetAssetTypesManagedType();
            var model = assetTypes.Where(kv => kv.Key == assetTypeID);

            // Only the first match counts. An unknown id gives null, which is passed straight on
            // to GetAssetTypes.
            bool? isManaged = model.Any() ? (bool?)model.First().Value : null;
            return m_AssetsService.GetAssetTypes(isManaged);
        }
    }
}
