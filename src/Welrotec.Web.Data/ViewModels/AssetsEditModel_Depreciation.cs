/*
 * Groups an asset's depreciation values, creating both money values up front so a fresh instance
 * has neither null.
 */
using Welrotec.Web.Core.Models;

namespace Welrotec.Web.Data.ViewModels
{
    /// <summary>
    /// The depreciation of an asset.
    /// </summary>
    public class AssetsEditModel_Depreciation
    {
        public CurrencyModel CurrentValue { get; set; } = new CurrencyModel();

        public CurrencyModel ResidualValue { get; set; } = new CurrencyModel();

        /// <summary>
        /// Method, years and rate are nullable, so each can stay unset.
        /// </summary>
        public int? DepreciationMethod { get; set; }

        public int? PeriodYears { get; set; }

        public decimal? Rate { get; set; }
    }
}
