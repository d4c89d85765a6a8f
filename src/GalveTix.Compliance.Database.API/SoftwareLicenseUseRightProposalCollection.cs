using System.Collections.Generic;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// A list of rows of SoftwareLicenseUseRightProposal.
    /// </summary>
    public class SoftwareLicenseUseRightProposalCollection : List<SoftwareLicenseUseRightProposal>
    {
    }
}
