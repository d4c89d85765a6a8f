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

        public string TimezoneID { get; set; }

        public string ResourceName { get; set; }

        public string DefaultValue { get; set; }
    }
}
