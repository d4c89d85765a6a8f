using System.Collections.Generic;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// A list of rows of SoftwareLicenseTypeChangeProposal.
    /// </summary>
    public class SoftwareLicenseTypeChangeProposalCollection : List<SoftwareLicenseTypeChangeProposal>
    {
    }
}
