using System.Collections.Generic;
using GalveTix.Compliance.Database.API;

namespace GalveTix.Compliance.Logic.Core.API
{
    /// <summary>
    /// The users responsible for a contract; a save of the contract writes the listed responsibilities by their change.
    /// </summary>
    public class ContractRelatedUserResponsibilityPropertyAdapter : PropertyAdapter
    {
        public ContractRelatedUserResponsibilityPropertyAdapter(int contractID)
            : base(PropertyAdapterEnum.AdapterTypes.ContractRelatedUserResponsibility)
        {
            ContractID = contractID;
            RelatedUserResponsibility = new UserResponsibilityInfoCollection();
        }

        public int ContractID { get; private set; }

        public UserResponsibilityInfoCollection RelatedUserResponsibility { get; set; }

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
