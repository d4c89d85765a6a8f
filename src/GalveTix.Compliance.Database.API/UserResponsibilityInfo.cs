using System;
using DevExpress.Xpo;
using GalveTix.Database.API;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// A user's responsibility for a contract, with its change, as a save of the contract writes it.
    /// </summary>
    public class UserResponsibilityInfo : DatabaseObject
    {
        [Key()]
        public int ComplianceResponsibilityID { get; set; }

        public int ContractID { get; set; }

        public int ComplianceUserID { get; set; }

        public int ResponsibilityTypeID { get; set; }

        public string Comment { get; set; }
    }
}
