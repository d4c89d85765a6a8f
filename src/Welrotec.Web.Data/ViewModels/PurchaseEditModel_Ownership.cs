/*
 * Holds a purchase's enterprise group assignments and request details as plain settable fields;
 * PurchaseEditModel creates it empty in its constructor.
 */
using System;

namespace Welrotec.Web.Data.ViewModels
{
    /// <summary>
    /// The enterprise groups of a purchase being edited and who requested, authorized and processed it.
    /// </summary>
    public class PurchaseEditModel_Ownership
    {
        /// <summary>
        /// Location, corporate unit and cost center each come as a path string paired with a group
        /// ExID string.
        /// </summary>
        public string LocationPath { get; set; }

        public string LocationGroupExID { get; set; }

        public string CorporateUnitPath { get; set; }

        public string CorporateUnitGroupExID { get; set; }

        public string CostCenterPath { get; set; }

        public string CostCenterGroupExID { get; set; }

        public string RequestNumber { get; set; }

        public DateTime? RequestDate { get; set; }

        /// <summary>
        /// Requestor, AuthorizedBy and ProcessedBy each pair a text value with a nullable ID, so
        /// the ID can be absent while the text is set.
        /// </summary>
        public string Requestor { get; set; }

        public int? RequestorID { get; set; }

        public string AuthorizedBy { get; set; }

        public int? AuthorizedByID { get; set; }

        public string ProcessedBy { get; set; }

        public int? ProcessedByID { get; set; }
    }
}
