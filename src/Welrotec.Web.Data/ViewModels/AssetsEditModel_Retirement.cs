/*
 * Groups an asset's retirement and disposal details, creating both money values up front so a new
 * instance has them set.
 */
using System;
using Welrotec.Web.Core.Models;

namespace Welrotec.Web.Data.ViewModels
{
    /// <summary>
    /// The end of life of an asset.
    /// </summary>
    public class AssetsEditModel_Retirement
    {
        public DateTime? RetirementDate { get; set; }

        public DateTime? DisposalDate { get; set; }

        public CurrencyModel WrittenOffValue { get; set; } = new CurrencyModel();

        public CurrencyModel ResalePrice { get; set; } = new CurrencyModel();

        public string Recipient { get; set; }

        /// <summary>
        /// No initializer here, so this choice starts null.
        /// </summary>
        public StringWithKey<int> Reason { get; set; }
    }
}
