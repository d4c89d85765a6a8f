using System;
using DevExpress.Xpo;
using GalveTix.Database.API;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// A user responsible for an object, such as a contract, with the kind of responsibility.
    /// </summary>
    public class ComplianceResponsibility : DatabaseObject
    {
        [Key(true)]
        public int ComplianceResponsibilityID { get; set; }

        public int ContractID { get; set; }

        public int ComplianceUserID { get; set; }

        public int ResponsibilityTypeID { get; set; }

        public string Comment { get; set; }
    }
}
