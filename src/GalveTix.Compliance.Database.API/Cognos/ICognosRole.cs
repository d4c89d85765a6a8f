using System.Collections.Generic;

namespace GalveTix.Compliance.Database.API.Cognos
{
    /// <summary>
    /// A role of the business reporting portal and the resources that it opens.
    /// </summary>
    public interface ICognosRole
    {
        IList<string> Resources { get; }

        /// <summary>
        /// Whether any number of operators may hold the role.
        /// </summary>
        bool IsUnlimited { get; }

        /// <summary>
        /// How many operators may hold the role.
        /// </summary>
        int Limit { get; }
    }
}
