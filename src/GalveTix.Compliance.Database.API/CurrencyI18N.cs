
namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// A currency with its name in the operator's language (a view).
    /// </summary>
    public class CurrencyI18N
    {
        public int CurrencyID { get; set; }

        public string CurrencyResourceID { get; set; }

        public string DefaultValue { get; set; }

        public bool IsActive { get; set; }
    }
}
