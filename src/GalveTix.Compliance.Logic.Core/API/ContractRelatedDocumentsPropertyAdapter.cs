using System.Collections.Generic;
using GalveTix.Compliance.Database.API;

namespace GalveTix.Compliance.Logic.Core.API
{
    /// <summary>
    /// The documents attached to contracts; a save of the contract writes the new ones and deletes those marked deleted.
    /// </summary>
    public class ContractRelatedDocumentsPropertyAdapter : PropertyAdapter
    {
        public ContractRelatedDocumentsPropertyAdapter(int[] contractIDs)
            : base(PropertyAdapterEnum.AdapterTypes.ContractRelatedDocuments)
        {
            ContractIDs = contractIDs;
            RelatedDocuments = new DocumentInfoCollection();
        }

        public int[] ContractIDs { get; private set; }

        public DocumentInfoCollection RelatedDocuments { get; set; }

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
