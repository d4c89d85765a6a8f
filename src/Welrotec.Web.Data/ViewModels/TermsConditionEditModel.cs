using System;

namespace Welrotec.Web.Data.ViewModels
{
    /// <summary>
    /// A term or condition of a contract, as the contract's edit page adds, changes or removes it.
    /// </summary>
    public class TermsConditionEditModel
    {
        public int TermsConditionID { get; set; }

        public int Type { get; set; }

        public string TermsConditionDescription { get; set; }

        public string TermsConditionComments { get; set; }

        public string DocumentReference { get; set; }

        public DateTime? BeginDate { get; set; }

        public DateTime? EndDate { get; set; }
    }
}
