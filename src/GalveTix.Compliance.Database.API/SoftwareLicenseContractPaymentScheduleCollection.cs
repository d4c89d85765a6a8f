using System.Collections.Generic;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// A list of rows of SoftwareLicenseContractPaymentSchedule.
    /// </summary>
    public class SoftwareLicenseContractPaymentScheduleCollection : List<SoftwareLicenseContractPaymentSchedule>
    {
    }
}
