using System.Linq;
using GalveTix.Database.Xpo;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// The licences' contracts covered by payment schedules.
    /// </summary>
    public class SoftwareLicenseContractPaymentScheduleTable : TableBase<SoftwareLicenseContractPaymentSchedule, SoftwareLicenseContractPaymentScheduleCollection>
    {
        public SoftwareLicenseContractPaymentScheduleTable(XpoSession session)
            : base(session)
        {
        }
    }
}
