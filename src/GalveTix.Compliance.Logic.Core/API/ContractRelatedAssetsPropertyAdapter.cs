using System.Collections.Generic;
using GalveTix.Compliance.Database.API;

namespace GalveTix.Compliance.Logic.Core.API
{
    /// <summary>
    /// The assets covered by contracts; a save of the contract writes the listed assets by their change.
    /// </summary>
    public class ContractRelatedAssetsPropertyAdapter : PropertyAdapter
    {
        public ContractRelatedAssetsPropertyAdapter(int[] contractIDs)
            : base(PropertyAdapterEnum.AdapterTypes.ContractRelatedAssets)
        {
            ContractIDs = contractIDs;
            RelatedAssets = new AssetInfoCollection();
        }

        public int[] ContractIDs { get; private set; }

        public AssetInfoCollection RelatedAssets { get; set; }

        public override IDictionary<string, string> GetCustomProperties()
        {
            return null;
        }

        public override object GetPropertyValue(string propertyName)
        {
            return null;
        }
    }
}
