namespace Welrotec.Web.Data.ViewModels.Purchases
{
    public class PurchaseSKUDetailsModel
    {
    }
}
