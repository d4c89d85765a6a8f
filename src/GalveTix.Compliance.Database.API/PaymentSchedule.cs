using System;
using DevExpress.Xpo;
using GalveTix.Database.API;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// A schedule of payments under a contract.
    /// </summary>
    public class PaymentSchedule : DatabaseObject
    {
        [Key(true)]
        public int PaymentScheduleID { get; set; }

        public int ContractID { get; set; }

        public string Name { get; set; }
    }
}
