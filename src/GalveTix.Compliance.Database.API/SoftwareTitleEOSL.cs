/*
 * Carries the end-of-support-life dates of one application; each date is nullable, so a date that
 * is not known stays null rather than taking a default.
 */
using System;
using GalveTix.Database.API;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// The end-of-support-life dates of an application from the application library.
    /// </summary>
    public class SoftwareTitleEOSL : DatabaseObject
    {
        /// <summary>
        /// The application that these dates belong to.
        /// </summary>
        public int SoftwareTitleID { get; set; }

        public DateTime? ReleaseDateNullable { get; set; }

        public DateTime? SupportedUntilNullable { get; set; }

        public DateTime? ExtendedSupportUntilNullable { get; set; }

        public DateTime? StartOfLifeDateNullable { get; set; }

        public DateTime? EndOfSalesDateNullable { get; set; }

        public DateTime? EndOfLifeDateNullable { get; set; }
    }
}
