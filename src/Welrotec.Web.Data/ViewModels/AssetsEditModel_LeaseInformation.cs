/*
 * Groups an asset's lease details, creating the three money values and two keyed choices up front,
 * so none of them is null on a new instance.
 */
using System;
using Welrotec.Web.Core.Models;

namespace Welrotec.Web.Data.ViewModels
{
    /// <summary>
    /// The lease of a leased asset.
    /// </summary>
    public class AssetsEditModel_LeaseInformation
    {
        public DateTime? StartDate { get; set; }

        public DateTime? EndDate { get; set; }

        public string LeaseAgreement { get; set; }

        public string LeaseNumber { get; set; }

        public CurrencyModel LeasePrice { get; set; } = new CurrencyModel();

        public CurrencyModel BuyOut { get; set; } = new CurrencyModel();

        public CurrencyModel Payment { get; set; } = new CurrencyModel();

        /// <summary>
        /// Built from 0, as is LeaseTerminationReason; the dates, by contrast, start null.
        /// </summary>
        public StringWithKey<int> Period { get; set; } = new StringWithKey<int>(0);

        public DateTime? TerminationDate { get; set; }

        public StringWithKey<int> LeaseTerminationReason { get; set; } = new StringWithKey<int>(0);
    }
}
