namespace Welrotec.Web.Data.ViewModels
{
    /// <summary>
    /// A licence related to a contract, as the contract's list of licences shows it.
    /// </summary>
    public class ContractLicensesListModel
    {
        /// <summary>
        /// Identifies the licence; Name is what the list shows for it.
        /// </summary>
        public int SoftwareLicenseID { get; set; }

        public string Name { get; set; }
    }
}
