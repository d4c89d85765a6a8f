using System;
using DevExpress.Xpo;
using GalveTix.Database.API;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// One license reconcile: when it ran, whether it covered all licenses and whether it succeeded.
    /// </summary>
    public class LicenseMeasurement : DatabaseObject
    {
        [Key(true)]
        public int LicenseMeasurementID { get; set; }

        public bool IsPartial { get; set; }

        public DateTime MeasurementTime { get; set; }

        public DateTime? MeasurementEndTimeNullable { get; set; }

        public bool IsMeasurementEndTimeNull { get { return !MeasurementEndTimeNullable.HasValue; } }

        public DateTime MeasurementEndTime { get { return MeasurementEndTimeNullable.GetValueOrDefault(); } set { MeasurementEndTimeNullable = value; } }

        public bool Success { get; set; }
    }
}
