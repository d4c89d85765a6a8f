namespace Welrotec.Web.Data.ViewModels.PaymentSchedules
{
    /// <summary>
    /// A change of a payment schedule, as its history lists it.
    /// </summary>
    public class PaymentScheduleHistoryListModel : ComplianceHistoryI18N
    {
        public int PaymentScheduleID { get; set; }
    }
}
