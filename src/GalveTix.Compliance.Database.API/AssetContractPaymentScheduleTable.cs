/*
 * Reads the rows that link an asset's contract to a payment schedule, through the table's session,
 * and returns them as a collection.
 */
using System.Linq;
using GalveTix.Database.Xpo;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// The assets' contracts covered by payment schedules.
    /// </summary>
    public class AssetContractPaymentScheduleTable : TableBase<AssetContractPaymentSchedule, AssetContractPaymentScheduleCollection>
    {
        public AssetContractPaymentScheduleTable(XpoSession session)
            : base(session)
        {
        }

        public AssetContractPaymentScheduleCollection GetAllByPaymentScheduleID(int paymentScheduleID)
        {
            // Rows whose PaymentScheduleID is null never match, because the nullable column is
            // compared with a non-null value.
            return Collect(Session.Query<AssetContractPaymentSchedule>().Where(r => r.PaymentScheduleID == paymentScheduleID));
        }
    }
}
