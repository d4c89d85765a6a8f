namespace Welrotec.Web.Data.ViewModels.Contracts
{
    /// <summary>
    /// A user responsible for a contract, as the contract's list of responsible users shows it.
    /// </summary>
    public class ContractResponsibilitesListModel
    {
        /// <summary>
        /// Key of the responsibility row itself, separate from the user's key below.
        /// </summary>
        public int ComplianceResponsibilityID { get; set; }

        public int ComplianceUserID { get; set; }

        public string UserName { get; set; }

        public int ResponsibilityTypeId { get; set; }

        public string Comments { get; set; }
    }
}
