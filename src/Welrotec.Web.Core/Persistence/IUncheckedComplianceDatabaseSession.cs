using System;
using GalveTix.Compliance.Database.API;

namespace Welrotec.Web.Core.Persistence
{
    /// <summary>
    /// A compliance database layer created without the authentication state of the request.
    /// </summary>
    public interface IUncheckedComplianceDatabaseSession : IDisposable
    {
        IComplianceDatabaseLayer Layer { get; }

        /// <summary>
        /// The session of the layer.
        /// </summary>
        GalveTix.Database.Xpo.XpoSession Session { get; }
    }
}
