/*
 * A country row, keyed by its code string rather than by a generated number.
 */
using DevExpress.Xpo;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// A country.
    /// </summary>
    public class Country
    {
        [Key]
        public string CountryCode { get; set; }

        public string Name { get; set; }
    }
}
