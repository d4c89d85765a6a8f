using DevExpress.Xpo;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// A time zone that operators and tenants choose from.
    /// </summary>
    public class TimezoneType
    {
        [Key]
        public int TimezoneTypeID { get; set; }

        /// <summary>
        /// The system's ID of the time zone, as <see cref="System.TimeZoneInfo.FindSystemTimeZoneById"/> takes it.
        /// </summary>
        public string TimezoneID { get; set; }
    }
}
