using System;
using DevExpress.Xpo;
using GalveTix.Database.API;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// The date on which a licence's PVU consumption in a region peaked.
    /// </summary>
    public class SoftwareLicensePVURegionPeakCalculated : DatabaseObject
    {
        [Key]
        public int SoftwareLicensePVURegionPeakCalculatedID { get; set; }

        public int SoftwareLicenseID { get; set; }

        public int RegionID { get; set; }

        public DateTime? PeakDate { get; set; }
    }
}
