namespace Welrotec.Web.Data.ViewModels.Contracts
{
    /// <summary>
    /// A node of the tree of contracts (level 1) and their payment schedules (level 2) that a search for a contract or payment schedule shows.
    /// </summary>
    public class ContractPaymentSearchTreeListModel
    {
        public string TreeKey { get; set; }

        public string TreeParentKey { get; set; }

        public int TreeLevel { get; set; }

        public int ContractID { get; set; }

        public int? PaymentScheduleID { get; set; }

        public string ContractNo { get; set; }

        public string Name { get; set; }
    }
}
