namespace Welrotec.Web.Data.ViewModels.CurrencyEditor
{
    public class CurrencyRateSnapshotEditModel
    {
    }
}
