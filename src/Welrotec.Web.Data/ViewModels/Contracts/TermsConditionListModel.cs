using System;

namespace Welrotec.Web.Data.ViewModels.Contracts
{
    /// <summary>
    /// A term or condition of a contract, with the unsaved changes of the edit, as the contract's list shows it.
    /// </summary>
    public class TermsConditionListModel
    {
        public int TermsConditionID { get; set; }

        public int ContractID { get; set; }

        /// <summary>
        /// The kind of term or condition, held as a plain integer.
        /// </summary>
        public int Type { get; set; }

        public string TermsConditionDescription { get; set; }

        public string TermsConditionComments { get; set; }

        public string DocumentReference { get; set; }

        /// <summary>
        /// Both dates are nullable, so either may be unset.
        /// </summary>
        public DateTime? BeginDate { get; set; }

        public DateTime? EndDate { get; set; }
    }
}
