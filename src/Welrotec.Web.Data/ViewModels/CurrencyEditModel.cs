using System;
using Welrotec.Web.Core.Models;

namespace Welrotec.Web.Data.ViewModels
{
    /// <summary>
    /// A currency as its edit page shows it.
    /// </summary>
    public class CurrencyEditModel
    {
        public int CurrencyID { get; set; }

        public string CurrencyName { get; set; }

        public string CurrencyCode { get; set; }

        public string CurrencyResourceID { get; set; }

        public bool IsActive { get; set; }

        public string LongPrefix { get; set; }

        public string ShortPrefix { get; set; }

        public string ShortSuffix { get; set; }

        public string LongSuffix { get; set; }

        public string Countries { get; set; }

        public string Comments { get; set; }

        /// <summary>
        /// Both dates are nullable; either may be left unset on the page.
        /// </summary>
        public DateTime? ActivationDate { get; set; }

        public DateTime? RetirementDate { get; set; }

        public bool IsDefault { get; set; }

        public bool IsSingleCurrency { get; set; }

        /// <summary>
        /// Whether the page edits an existing currency rather than creating one.
        /// </summary>
        public bool IsEdit { get; set; }

        /// <summary>
        /// The exchange rate that a new currency takes in every snapshot.
        /// </summary>
        public double Rate { get; set; }

        /// <summary>
        /// The currency picked in the currencies drop-down.
        /// </summary>
        public int Currencies { get; set; }

        /// <summary>
        /// The status picked on the page, as a key with its text.
        /// </summary>
        public StringWithKey<int> Status { get; set; }
    }
}
