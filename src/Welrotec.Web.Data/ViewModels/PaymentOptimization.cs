namespace Welrotec.Web.Data.ViewModels
{
    /// <summary>
    /// A row of a dashboard widget's figures.
    /// </summary>
    public class PaymentOptimization
    {
    }
}
