using System.Linq;
using GalveTix.Database.Xpo;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// The installments of the payment schedules.
    /// </summary>
    public class PaymentScheduleDetailTable : TableBase<PaymentScheduleDetail, PaymentScheduleDetailCollection>
    {
        public PaymentScheduleDetailTable(XpoSession session)
            : base(session)
        {
        }
    }
}
