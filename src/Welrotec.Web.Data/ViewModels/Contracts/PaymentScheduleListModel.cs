namespace Welrotec.Web.Data.ViewModels.Contracts
{
    /// <summary>
    /// A payment schedule of a contract, as the contract's list of payment schedules shows it.
    /// </summary>
    public class PaymentScheduleListModel
    {
        public int PaymentScheduleID { get; set; }

        /// <summary>
        /// The contract that the schedule belongs to.
        /// </summary>
        public int ContractID { get; set; }

        public string Name { get; set; }
    }
}
