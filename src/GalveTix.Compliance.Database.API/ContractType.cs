using DevExpress.Xpo;
using GalveTix.Database.API;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// A type of contracts: a subtype of the contracts' custom properties.
    /// </summary>
    public class ContractType : DatabaseObject, INameIDInfoI18N
    {
        /// <summary>
        /// The ID of the general contract type, the type of a contract that is given none.
        /// </summary>
        public const int General = 1;

        /// <summary>
        /// The ID of the type of a contract held back by its renewal.
        /// </summary>
        public const int BeingBlockedByRenewal = 2;

        /// <summary>
        /// The ID of the type of a contract held back by its replacement.
        /// </summary>
        public const int BeingBlockedByReplacement = 3;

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
