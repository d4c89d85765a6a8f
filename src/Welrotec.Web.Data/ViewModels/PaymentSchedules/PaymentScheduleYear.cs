namespace Welrotec.Web.Data.ViewModels.PaymentSchedules
{
    /// <summary>
    /// A year in which installments of payment schedules fall.
    /// </summary>
    public class PaymentScheduleYear
    {
        public string YearField { get; set; }
    }
}
