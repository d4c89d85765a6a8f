namespace GalveTix.Compliance.Logic.Core.API
{
    /// <summary>
    /// Whether a use right of a licence is taken from a contract, and from which.
    /// </summary>
    public class InheritFromContract
    {
        private readonly bool m_Inherit;
        private readonly int? m_ContractID;

        public InheritFromContract()
            : this(false, null)
        {
        }

        public InheritFromContract(bool inherit, int? contractID)
        {
            m_Inherit = inherit;
            m_ContractID = contractID;
        }

        public bool GetIsInheritFromContract()
        {
            return m_Inherit;
        }

        /// <summary>
        /// The contract from which the use right is taken, or null where it is not taken from a contract.
        /// </summary>
        public int? GetContractID()
        {
            return m_Inherit ? m_ContractID : null;
        }
    }
}
