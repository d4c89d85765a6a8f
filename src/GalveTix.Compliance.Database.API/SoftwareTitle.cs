/*
 * Holds one application row: where it sits in a product, version and edition, its operator status
 * and classification, its life-cycle and support dates, its usage monitoring settings and its
 * suite settings.
 */
using System;
using DevExpress.Xpo;
using GalveTix.Database.API;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// An application: a version and edition of a publisher's product, known to the Application Recognition
    /// Library by its recognition ID.
    /// </summary>
    public class SoftwareTitle : DatabaseObject
    {
        [Key(true)]
        public int SoftwareTitleID { get; set; }

        public string FullName { get; set; }

        /// <summary>
        /// The ID that the Application Recognition Library knows the application by.
        /// </summary>
        public string WelrotecID { get; set; }

        public int SoftwareTitleProductID { get; set; }

        public int? SoftwareTitleVersionIDNullable { get; set; }

        public int? SoftwareTitleEditionIDNullable { get; set; }
    

        public string SoftwareTitleName { get; set; }

        public int SoftwareTitleActionID { get; set; }

        public int OperatorManageStateID { get; set; }

        public int SoftwareTitleClassificationID { get; set; }

        public int? SoftwareLifeCycleIDNullable { get; set; }

        /// <summary>
        /// True when no life cycle is set; check it before reading SoftwareLifeCycleID, which
        /// cannot tell an unset value from zero.
        /// </summary>
        public bool IsSoftwareLifeCycleIDNull
        {
            get { return !SoftwareLifeCycleIDNullable.HasValue; }
        }

        public int SoftwareLifeCycleID
        {
            // Gives 0 when no life cycle is set, so an unset value and 0 read the same here.
            get { return SoftwareLifeCycleIDNullable.GetValueOrDefault(); }
            // Setting always stores a value, so this property can never clear the life cycle back
            // to null; only SoftwareLifeCycleIDNullable can.
            set { SoftwareLifeCycleIDNullable = value; }
        }

        public string Comments { get; set; }

        /// <summary>
        /// Whether the application comes from the application library (not made here).
        /// </summary>
        public bool UpdatedByARL { get; set; }

        public bool Extended { get; set; }

        public bool IsLocked { get; set; }

        public string CategoryGroupExID { get; set; }

        public DateTime? ReleaseDate { get; set; }

        public DateTime? SupportedUntilDate { get; set; }

        public DateTime? ExtendedSupportUntilDate { get; set; }

        public DateTime? StartOfLifeDate { get; set; }

        public DateTime? EndOfSalesDate { get; set; }

        public DateTime? EndOfLifeDate { get; set; }

        /// <summary>
        /// This flag and the nullable date below are separate fields, so the flag can be true while
        /// the date is null.
        /// </summary>
        public bool HasCustomEndOfSupportLife { get; set; }

        public DateTime? CustomEndOfSupportLifeDate { get; set; }

        public bool IsMonitoringSessions { get; set; }

        public bool IsMonitoringActiveTime { get; set; }

        public int? UsageSessions { get; set; }

        public int? UsageActiveTime { get; set; }

        public int? UsagePeriod { get; set; }

        public bool AutoManageLicensePriority { get; set; }

        /// <summary>
        /// Nullable, so an unset minimum stays distinct from zero.
        /// </summary>
        public int? MinNumberApps { get; set; }

        public bool IsSuiteTypeLocked { get; set; }
}
}
