namespace Welrotec.Web.Data.ViewModels.CurrencyEditor
{
    /// <summary>
    /// A currency in the currencies list (view dbo.CurrencyListModel).
    /// </summary>
    public class CurrencyListModel
    {
        public int CurrencyID { get; set; }

        public string CurrencyName { get; set; }

        /// <summary>
        /// Whether the currency is active, shown apart from whether it is the default.
        /// </summary>
        public bool IsActive { get; set; }

        /// <summary>
        /// Whether it is the tenant's default currency.
        /// </summary>
        public bool IsSystemDefault { get; set; }
    }
}
