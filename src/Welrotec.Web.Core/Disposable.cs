using System;

namespace Welrotec.Web.Core
{
    /// <summary>
    /// Disposable objects for <c>using</c> blocks.
    /// </summary>
    public static class Disposable
    {
        /// <summary>
        /// An object whose disposal does nothing, for a <c>using</c> block that has nothing to release.
        /// </summary>
        public static IDisposable Empty()
        {
            return new EmptyDisposable();
        }

        private sealed class EmptyDisposable : IDisposable
        {
            public void Dispose()
            {
            }
        }
    }
}
