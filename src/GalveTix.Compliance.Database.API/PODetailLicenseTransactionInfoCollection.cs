using System.Collections.Generic;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// A list of rows of PODetailLicenseTransactionInfo.
    /// </summary>
    public class PODetailLicenseTransactionInfoCollection : List<PODetailLicenseTransactionInfo>
    {
    }
}
