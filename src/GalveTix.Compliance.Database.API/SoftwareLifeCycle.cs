using System;
using DevExpress.Xpo;
using GalveTix.Database.API;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// A life cycle stage that an application can be given, with the dates of its availability.
    /// </summary>
    public class SoftwareLifeCycle : DatabaseObject
    {
        [Key(true)]
        public int SoftwareLifeCycleID { get; set; }

        public string Name { get; set; }

        public DateTime? AvailabilityDate { get; set; }

        public DateTime? EndOfAvailabilityDate { get; set; }
    }
}
