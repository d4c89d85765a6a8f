using System.Collections.Generic;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// A list of rows of SoftwareTitleLicenseProposal.
    /// </summary>
    public class SoftwareTitleLicenseProposalCollection : List<SoftwareTitleLicenseProposal>
    {
    }
}
