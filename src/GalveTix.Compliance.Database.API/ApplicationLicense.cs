/*
 * A licence's ID, name and type ID, held as a plain class with no database base type.
 */
namespace GalveTix.Compliance.Database.API
{
    public class ApplicationLicense
    {
        public int LicenseId { get; set; }

        public string LicenseName { get; set; }

        public int LicenseTypeId { get; set; }
    }
}
