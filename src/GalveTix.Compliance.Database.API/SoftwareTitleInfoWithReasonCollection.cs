using System.Collections.Generic;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// A list of rows of SoftwareTitleInfoWithReason.
    /// </summary>
    public class SoftwareTitleInfoWithReasonCollection : List<SoftwareTitleInfoWithReason>
    {
    }
}
