/*
 * Tests the request cache: a global entry is built once and kept until its named dependency is
 * invalidated, while a context-scoped entry lasts only for one request.
 */
using System.Web;
using Welrotec.Web.Core.Caching;
using Welrotec.Web.Logic.Example;
using Xunit;

namespace Welrotec.Web.Logic.Tests
{
    public class CacheTests
    {
        [Fact]
        public void CachedValuesLastUntilTheirDependencyIsInvalidated()
        {
            int made = 0;
            using (WebHost.BeginRequest("admin"))
            {
                HttpContext.Current.Cache.Get("CacheTests", () => ++made, CacheScope.Global, "CacheTestsDependency");
                HttpContext.Current.Cache.Get("CacheTests", () => ++made, CacheScope.Global, "CacheTestsDependency");
                Assert.Equal(1, made);

                HttpContext.Current.Cache.Invalidate(CacheScope.Global, "CacheTestsDependency");

                Assert.Equal(2, HttpContext.Current.Cache.Get("CacheTests", () => ++made, CacheScope.Global, "CacheTestsDependency"));
                // The context scope keeps its own entry under the same key, so this call runs the
                // factory again and made becomes 3.
                HttpContext.Current.Cache.Get("CacheTests", () => ++made, CacheScope.Context);
            }
            using (WebHost.BeginRequest("admin"))
            {
                // A new request starts with an empty context scope, so the factory runs once more
                // and returns 4.
                Assert.Equal(4, HttpContext.Current.Cache.Get("CacheTests", () => ++made, CacheScope.Context));
            }
        }
    }
}
