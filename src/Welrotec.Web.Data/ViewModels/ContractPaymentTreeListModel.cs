namespace Welrotec.Web.Data.ViewModels
{
    /// <summary>
    /// A node of the tree of the contracts linked to a licence (level 1) and their payment schedules linked to it (level 2).
    /// </summary>
    public class ContractPaymentTreeListModel
    {
        /// <summary>
        /// The node's key: "C" and the contract ID, followed for a payment schedule by "P" and its ID.
        /// </summary>
        public string TreeKey { get; set; }

        public string TreeParentKey { get; set; }

        public int TreeLevel { get; set; }

        public int ContractID { get; set; }

        /// <summary>
        /// The payment schedule of the node, or null for a contract.
        /// </summary>
        public int? PaymentScheduleID { get; set; }

        public string ContractNo { get; set; }

        public string ContractName { get; set; }
    }
}
