using DevExpress.Xpo;
using GalveTix.Database.API;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// A type of contracts: a subtype of the contracts' custom properties.
    /// </summary>
    public class ContractType : DatabaseObject, INameIDInfoI18N
    {
        [Key(true)]
        public int ContractTypeID { get; set; }

        public string ResourceName { get; set; }

        public string DefaultValue { get; set; }

        int INameIDInfoI18N.ID
        {
            get { return ContractTypeID; }
        }
    }
}
