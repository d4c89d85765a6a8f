/*
 * Bundles a purchase's financial quantity with its five price amounts, each held as a
 * CurrencyModel, for the Financials tab of the purchase edit page.
 */
using Welrotec.Web.Core.Models;

namespace Welrotec.Web.Data.ViewModels
{
    /// <summary>
    /// The quantity and prices of a purchase being edited.
    /// </summary>
    public class PurchaseEditModel_CostDetails
    {
        /// <summary>
        /// Creates every amount up front, so each one is a non-null object after construction,
        /// ready to be read or filled.
        /// </summary>
        public PurchaseEditModel_CostDetails()
        {
            UnitPrice = new CurrencyModel();
            ItemSubTotal = new CurrencyModel();
            ItemSalesTax = new CurrencyModel();
            ShippingHandling = new CurrencyModel();
            TotalPrice = new CurrencyModel();
        }

        /// <summary>
        /// Nullable, so an unset quantity stays null rather than reading as zero.
        /// </summary>
        public int? PurchaseQuantityFinancial { get; set; }

        public CurrencyModel UnitPrice { get; set; }

        public CurrencyModel ItemSubTotal { get; set; }

        public CurrencyModel ItemSalesTax { get; set; }

        public CurrencyModel ShippingHandling { get; set; }

        public CurrencyModel TotalPrice { get; set; }
    }
}
