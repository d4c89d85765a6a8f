using System;

namespace Welrotec.Web.Data.ViewModels.Contracts
{
    /// <summary>
    /// A term or condition of a contract with the days left until it ends.
    /// </summary>
    public class ExpiringTermsConditionsModel
    {
        public int ContractID { get; set; }

        public int TermsConditionID { get; set; }

        public string TermsConditionDescription { get; set; }

        public DateTime? EndDate { get; set; }

        public int Threshold { get; set; }
    }
}
