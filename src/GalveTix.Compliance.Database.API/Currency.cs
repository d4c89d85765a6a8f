using System;
using DevExpress.Xpo;
using GalveTix.Database.API;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// A currency.
    /// </summary>
    public class Currency : DatabaseObject
    {
        [Key(true)]
        public int CurrencyID { get; set; }

        public string CurrencyCode { get; set; }

        public string CurrencyResourceID { get; set; }

        public string DefaultValue { get; set; }

        public bool IsActive { get; set; }

        public string CurrencyName { get; set; }

        public string LongPrefix { get; set; }

        public string ShortPrefix { get; set; }

        public string ShortSuffix { get; set; }

        public string LongSuffix { get; set; }

        public string Countries { get; set; }

        public string Comments { get; set; }

        public DateTime? ActivationDate { get; set; }

        public DateTime? RetirementDate { get; set; }

        /// <summary>
        /// Whether the retirement date is empty; setting it empties the date.
        /// </summary>
        public bool IsRetirementDateNull
        {
            get { return RetirementDate == null; }
            set
            {
                if (value)
                {
                    RetirementDate = null;
                }
            }
        }

        public string UpdatedUser { get; set; }

        public DateTime UpdatedDate { get; set; }

        /// <summary>
        /// The title that a currency is shown by: its name, else its resource name.
        /// </summary>
        public static string GetCurrencyTitle(string currencyName, string currencyResourceID)
        {
            return string.IsNullOrEmpty(currencyName) ? currencyResourceID : currencyName;
        }
    }
}
