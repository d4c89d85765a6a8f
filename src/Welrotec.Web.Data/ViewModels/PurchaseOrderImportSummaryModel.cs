/*
 * Reports the outcome of one purchase order import: its start and end times, flags, error text,
 * operator, file and format, and counts of modified records and issues for purchase orders,
 * licences and product entitlements.
 */
using System;
using System.Collections.Generic;

namespace Welrotec.Web.Data.ViewModels
{
    /// <summary>
    /// The latest purchase order import and what it changed.
    /// </summary>
    public class PurchaseOrderImportSummaryModel
    {
        /// <summary>
        /// Not nullable: an unset time reads as DateTime.MinValue, not null.
        /// </summary>
        public DateTime ImportStartTime { get; set; }

        public DateTime ImportEndTime { get; set; }

        public string ImportError { get; set; }

        /// <summary>
        /// ImportSucceeded and ImportFinished are independent flags, so every combination of the
        /// two can be stored.
        /// </summary>
        public bool ImportSucceeded { get; set; }

        public bool ImportFinished { get; set; }

        public string OperatorLogin { get; set; }

        public string FileName { get; set; }

        public int PurchaseOrderModifiedCount { get; set; }

        public int PurchaseOrderIssuesCount { get; set; }

        public int LicenseModifiedCount { get; set; }

        public int LicenseIssuesCount { get; set; }

        public int ProductEntitlementChangedCount { get; set; }

        public int ProductEntitlementChangedIssuesCount { get; set; }

        public TimeSpan PreviousComplianceCalcultionTime { get; set; }

        public int PurchaseOrderFormatType { get; set; }
    }
}
