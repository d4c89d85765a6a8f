namespace Welrotec.Web.Data.ViewModels.PaymentSchedules
{
    /// <summary>
    /// An installment as the list of installments due shows it.
    /// </summary>
    public class InstallmentDueListModel : InstallmentListModel
    {

    }
}
