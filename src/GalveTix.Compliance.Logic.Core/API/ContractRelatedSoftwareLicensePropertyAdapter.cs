using System.Collections.Generic;
using GalveTix.Compliance.Database.API;

namespace GalveTix.Compliance.Logic.Core.API
{
    /// <summary>
    /// The licences related to a contract; a save of the contract relates those listed and unrelates those marked to be removed.
    /// </summary>
    public class ContractRelatedSoftwareLicensePropertyAdapter : PropertyAdapter
    {
        public ContractRelatedSoftwareLicensePropertyAdapter(int contractID)
            : base(PropertyAdapterEnum.AdapterTypes.ContractRelatedSoftwareLicenses)
        {
            ContractID = contractID;
            RelatedSoftwareLicenses = new SoftwareLicenseInfoCollection();
        }

        public int ContractID { get; private set; }

        public SoftwareLicenseInfoCollection RelatedSoftwareLicenses { get; set; }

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
