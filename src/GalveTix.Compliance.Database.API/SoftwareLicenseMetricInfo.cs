using DevExpress.Xpo;
using GalveTix.Database.API;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// A metric by which licences of a type count their consumption.
    /// </summary>
    public class SoftwareLicenseMetricInfo : DatabaseObject
    {
        public string Name { get; set; }

        [Key]
        public int SoftwareLicenseMetricID { get; set; }

        public int SoftwareLicenseTypeID { get; set; }
    }
}
