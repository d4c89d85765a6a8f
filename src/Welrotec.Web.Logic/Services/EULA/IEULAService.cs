using System;

namespace Welrotec.Web.Logic.Services.EULA
{
    /// <summary>
    /// Agreement is tracked per major and minor application version, so agreeing for one minor
    /// version does not cover the next. InvalidateCache drops cached results so later checks do not
    /// reuse them.
    /// </summary>
    public interface IEULAService : ILogicService, IDisposable
    {
        /// <summary>
        /// Checks whether the user has agreed to the EULA for the current major
        /// and minor application version.
        /// </summary>
        /// <returns></returns>
        bool HasAgreedToEULA();

        /// <summary>
        /// Agrees to the EULA for the current major and minor application version and then recalculates
        /// the expiration date for the license certificate
        /// </summary>
        void AgreeToEULA();

        /// <summary>
        /// Clears any cached EULA validation data
        /// </summary>
        void InvalidateCache();
    }
}
