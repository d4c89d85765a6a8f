namespace Welrotec.Web.Data.ViewModels.PaymentSchedules
{
    /// <summary>
    /// When an installment falls due (a payment schedule's term): at the start of its period, or at its end.
    /// </summary>
    public enum PaymentScheduleTimingOfPayment
    {
        AfterOccurrenceOfFrequency = 1,

        AfterOccurrenceOfMetric = 2
    }
}
