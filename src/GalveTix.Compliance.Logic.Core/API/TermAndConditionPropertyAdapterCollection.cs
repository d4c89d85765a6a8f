using System.Collections.Generic;

namespace GalveTix.Compliance.Logic.Core.API
{
    /// <summary>
    /// Terms and conditions of a contract.
    /// </summary>
    public class TermAndConditionPropertyAdapterCollection : List<TermAndConditionPropertyAdapter>
    {
    }
}
