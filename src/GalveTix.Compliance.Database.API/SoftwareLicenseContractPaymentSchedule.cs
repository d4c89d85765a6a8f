using DevExpress.Xpo;
using GalveTix.Database.API;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// A payment schedule of a contract that a licence is linked to (through its link to the contract).
    /// </summary>
    public class SoftwareLicenseContractPaymentSchedule : DatabaseObject
    {
        [Key(true)]
        public int SoftwareLicenseContractPaymentScheduleID { get; set; }

        public int SoftwareLicenseContractID { get; set; }

        public int PaymentScheduleID { get; set; }
    }
}
