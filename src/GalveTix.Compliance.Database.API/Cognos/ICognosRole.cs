using System.Collections.Generic;

namespace GalveTix.Compliance.Database.API.Cognos
{
    /// <summary>
    /// A role of the business reporting portal and the resources that it opens.
    /// </summary>
    public interface ICognosRole
    {
        IList<string> Resources { get; }
    }
}
