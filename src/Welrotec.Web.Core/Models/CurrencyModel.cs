namespace Welrotec.Web.Core.Models
{
    /// <summary>
    /// An amount of money in a currency, as an edit model shows and takes it.
    /// </summary>
    public class CurrencyModel
    {
    }
}
