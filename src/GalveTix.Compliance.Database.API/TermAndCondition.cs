using System;
using DevExpress.Xpo;
using GalveTix.Database.API;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// A term or condition of a contract, with the period it applies in.
    /// </summary>
    public class TermAndCondition : DatabaseObject
    {
        [Key(true)]
        public int TermAndConditionID { get; set; }

        public int ContractID { get; set; }

        public int TermAndConditionTypeID { get; set; }

        public string Description { get; set; }

        public string Comments { get; set; }

        public string DocReference { get; set; }

        public DateTime? BeginDate { get; set; }

        public DateTime? EndDate { get; set; }
    }
}
