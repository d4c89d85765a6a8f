using System.Collections.Generic;
using System.Linq;
using GalveTix.Database.Xpo;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// The entitlement transactions: the entitlements that purchases give licences.
    /// </summary>
    public class EntitlementTransactionTable : TableBase<EntitlementTransaction, EntitlementTransactionCollection>
    {
        public EntitlementTransactionTable(XpoSession session)
            : base(session)
        {
        }
    }
}
