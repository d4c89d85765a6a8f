using System.Collections.Generic;
using System.Linq;
using System.Web.Mvc;
using Welrotec.Web.Core;
using Welrotec.Web.Core.Models;

namespace Welrotec.Web.Logic.Services.Assets
{
    /// <summary>
    /// Context free: both overloads return the managed asset types with their bitwise values, and
    /// the metadata is never read.
    /// </summary>
    public class ManagedAssetTypeWithBitwiseValueLookupStrategy : ICustomValueRangeLookupStrategy
    {
        private IAssetService m_AssetsService;

        public ManagedAssetTypeWithBitwiseValueLookupStrategy(IAssetService assetsService)
        {
            Ensure.ArgumentNotNull("assetsService", assetsService);
            m_AssetsService = assetsService;
        }

        /// <summary>
        /// Lookup with bitwise value is not dependent to any other model.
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
            // ToList hands each caller its own list.
            return m_AssetsService.GetManagedAssetTypesWithBitwiseValue().ToList();
        }

        /// <summary>
        /// Lookup with bitwise value ignores the given model
        /// </summary>
        public IList<KeyValuePair<object, string>> Lookup(ModelMetadata metadata)
        {
            return Lookup();
        }
    }
}
