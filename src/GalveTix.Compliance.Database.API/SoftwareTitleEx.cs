/*
 * Carries the operator's own end of support life for one application: a flag, and a date that may
 * be unset.
 */
using System;
using GalveTix.Database.API;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// The end of support life that operators set for an application.
    /// </summary>
    public class SoftwareTitleEx : DatabaseObject
    {
        public int SoftwareTitleID { get; set; }

        public bool HasCustomEndOfSupportLife { get; set; }

        public DateTime? CustomEndOfSupportLifeDateNullable { get; set; }

        public bool IsCustomEndOfSupportLifeDateNull { get { return !CustomEndOfSupportLifeDateNullable.HasValue; } }

        /// <summary>
        /// Reads DateTime.MinValue when no date is set, so check IsCustomEndOfSupportLifeDateNull
        /// first. Setting always stores a date and cannot clear it.
        /// </summary>
        public DateTime CustomEndOfSupportLifeDate { get { return CustomEndOfSupportLifeDateNullable.GetValueOrDefault(); } set { CustomEndOfSupportLifeDateNullable = value; } }
    }
}
