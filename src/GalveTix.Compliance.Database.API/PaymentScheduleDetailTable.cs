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

        /// <summary>
        /// Stores the row as <see cref="TableBase{TEntity, TCollection}.Save"/> does; a row with the key of a stored
        /// installment takes its place, as the table's save updates an installment by its key.
        /// </summary>
        public new void Save(PaymentScheduleDetail row)
        {
            if (row.ModifyState == GalveTix.Database.API.DatabaseObject.ModifyStates.Unchanged && row.PaymentScheduleDetailID != 0)
            {
                row.ModifyState = GalveTix.Database.API.DatabaseObject.ModifyStates.Updated;
            }
            base.Save(row);
        }
    }
}
