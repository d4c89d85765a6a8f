using System.Collections.Generic;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// Payment schedules of the contracts that cover assets.
    /// </summary>
    public class AssetContractPaymentScheduleCollection : List<AssetContractPaymentSchedule>
    {
    }
}
