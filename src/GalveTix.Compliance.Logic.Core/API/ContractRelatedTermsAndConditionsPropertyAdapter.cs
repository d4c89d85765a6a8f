using System.Collections.Generic;
using GalveTix.Compliance.Database.API;

namespace GalveTix.Compliance.Logic.Core.API
{
    /// <summary>
    /// The terms and conditions of a contract; a save of the contract writes the listed ones by their change.
    /// </summary>
    public class ContractRelatedTermsAndConditionsPropertyAdapter : PropertyAdapter
    {
        public ContractRelatedTermsAndConditionsPropertyAdapter(int contractID)
            : base(PropertyAdapterEnum.AdapterTypes.ContractRelatedTermsAndConditions)
        {
            ContractID = contractID;
            RelatedTermsAndConditions = new TermAndConditionPropertyAdapterCollection();
        }

        public int ContractID { get; private set; }

        public TermAndConditionPropertyAdapterCollection RelatedTermsAndConditions { get; set; }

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
