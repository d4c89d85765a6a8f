namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// A type of contracts, as the contract type view lists it.
    /// </summary>
    public class ContractTypeInfo : INameIDInfoI18N
    {
        public int ContractTypeID { get; set; }

        public string ResourceName { get; set; }

        public string DefaultValue { get; set; }

        int INameIDInfoI18N.ID
        {
            get { return ContractTypeID; }
        }
    }
}
