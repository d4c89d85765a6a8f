namespace Welrotec.Web.Data.ViewModels
{
    /// <summary>
    /// A user responsible for a contract, as the contract's edit page adds, changes or removes it.
    /// </summary>
    public class ContractResponsibilitesEditModel
    {
        public int ComplianceResponsibilityID { get; set; }

        public int ComplianceUserID { get; set; }

        public int ResponsibilityTypeId { get; set; }

        public string Comments { get; set; }
    }
}
