/*
 * Maps a contract's payment schedule row: its kind, category, term and frequency by ID, its date
 * range, audit fields, and lease and buyout details.
 */
using System;
using DevExpress.Xpo;
using GalveTix.Database.API;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// A payment schedule of a contract: the installments in which the contract is paid.
    /// </summary>
    public class PaymentSchedule : DatabaseObject
    {
        /// <summary>
        /// Key(true) is XPO's flag for a key that the database generates.
        /// </summary>
        [Key(true)]
        public int PaymentScheduleID { get; set; }

        public int PaymentScheduleTypeID { get; set; }

        public int ContractID { get; set; }

        public string Description { get; set; }

        public bool IncludeNewAssetsAndLicenses { get; set; }

        public string CreationUser { get; set; }

        /// <summary>
        /// The creation and update dates are nullable, so readers must handle rows that carry
        /// neither.
        /// </summary>
        public DateTime? CreationDate { get; set; }

        public string UpdatedUser { get; set; }

        public DateTime? UpdatedDate { get; set; }

        public int PaymentScheduleCategoryID { get; set; }

        public int PaymentScheduleTermID { get; set; }

        /// <summary>
        /// The frequency of the installments; PeriodType.Year (7) is a calendar year, which is not
        /// a frequency.
        /// </summary>
        public int PeriodTypeID { get; set; }

        public string Comment { get; set; }

        public DateTime? StartDate { get; set; }

        /// <summary>
        /// The end of the last installment's period.
        /// </summary>
        public DateTime? EndDate { get; set; }

        public string LeaseNumber { get; set; }

        public DateTime? LeaseTerminationDate { get; set; }

        public string LeaseTerminationReason { get; set; }

        /// <summary>
        /// The amount and its rate ID are separate nullable columns, and nothing here keeps them
        /// set together.
        /// </summary>
        public decimal? BuyoutCost { get; set; }

        public int? BuyoutCostRateID { get; set; }
    }
}
