using System.Collections.Generic;
using System.Linq;
using GalveTix.Database.API;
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

        /// <summary>
        /// Stores the links as <see cref="TableBase{TEntity, TCollection}.Save"/> does; a deleted link without its key
        /// deletes the stored link of its licence's contract and payment schedule.
        /// </summary>
        public new void SaveAll(IEnumerable<SoftwareLicenseContractPaymentSchedule> links)
        {
            foreach (SoftwareLicenseContractPaymentSchedule link in links)
            {
                if (link.ModifyState == DatabaseObject.ModifyStates.Deleted && link.SoftwareLicenseContractPaymentScheduleID == 0)
                {
                    Remove(Session.Query<SoftwareLicenseContractPaymentSchedule>()
                        .Where(l => l.SoftwareLicenseContractID == link.SoftwareLicenseContractID && l.PaymentScheduleID == link.PaymentScheduleID));
                    continue;
                }
                Save(link);
            }
        }
    }
}
