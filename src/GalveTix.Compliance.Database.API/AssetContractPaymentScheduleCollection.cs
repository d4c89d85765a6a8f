using System.Collections.Generic;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// A list of rows of AssetContractPaymentSchedule.
    /// </summary>
    public class AssetContractPaymentScheduleCollection : List<AssetContractPaymentSchedule>
    {
    }
}
