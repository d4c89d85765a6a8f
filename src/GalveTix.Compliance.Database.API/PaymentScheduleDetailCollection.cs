using System.Collections.Generic;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// A list of rows of PaymentScheduleDetail.
    /// </summary>
    public class PaymentScheduleDetailCollection : List<PaymentScheduleDetail>
    {
    }
}
