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
    }
}
