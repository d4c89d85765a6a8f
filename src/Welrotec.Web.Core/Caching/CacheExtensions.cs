using System;
using System.Collections;
using System.Globalization;
using System.Linq;
using System.Web;
using System.Web.Caching;

namespace Welrotec.Web.Core.Caching
{
    /// <summary>
    /// Scoped use of the ASP.NET cache: a value is cached for those who share its scope (all, a culture,
    /// a user; the current request for <see cref="CacheScope.Context"/>) under a dependency key that
    /// invalidates it.
    /// </summary>
    public static class CacheExtensions
    {
        private const string c_Prefix = "Welrotec.Web.Core.Caching|";

        /// <summary>
        /// The cached value, or the value that the factory makes, which is then cached. A value cached without
        /// a dependency key is invalidated by its own key.
        /// </summary>
        /// <param name="durationSeconds">How long the value is kept; 0 for as long as the cache keeps it.</param>
        /// <param name="slidingExpiration">Whether each use extends the duration.</param>
        /// <param name="noCacheIfTrue">Whether to make the value without using the cache.</param>
        public static T Get<T>(this Cache cache, string key, Func<T> factory, CacheScope scope, string dependencyKey = null, int durationSeconds = 0, bool slidingExpiration = false, bool noCacheIfTrue = false)
        {
            if (noCacheIfTrue)
            {
                return factory();
            }
            string scopedKey = ScopePrefix(scope) + (dependencyKey ?? key) + "|" + key;
            object cached = scope == CacheScope.Context ? HttpContext.Current.Items[scopedKey] : cache.Get(scopedKey);
            if (cached != null)
            {
                return (T)cached;
            }
            T value = factory();
            if (value == null)
            {
                return value;
            }
            if (scope == CacheScope.Context)
            {
                HttpContext.Current.Items[scopedKey] = value;
            }
            else if (durationSeconds <= 0)
            {
                cache.Insert(scopedKey, value);
            }
            else if (slidingExpiration)
            {
                cache.Insert(scopedKey, value, null, Cache.NoAbsoluteExpiration, TimeSpan.FromSeconds(durationSeconds));
            }
            else
            {
                cache.Insert(scopedKey, value, null, DateTime.UtcNow.AddSeconds(durationSeconds), Cache.NoSlidingExpiration);
            }
            return value;
        }

        /// <summary>
        /// The value cached for the whole application under the key, or the value that the factory makes, which is
        /// then cached.
        /// </summary>
        public static T Get<T>(this Cache cache, string key, Func<T> factory)
        {
            return Get(cache, key, factory, CacheScope.Global);
        }

        /// <summary>
        /// Removes the values cached under the dependency key for the current member of the scope.
        /// </summary>
        public static void Invalidate(this Cache cache, CacheScope scope, string dependencyKey)
        {
            Remove(cache, scope, key => key.StartsWith(ScopePrefix(scope) + dependencyKey + "|", StringComparison.Ordinal));
        }

        /// <summary>
        /// Removes the values cached under the dependency key for every member of the scope.
        /// </summary>
        public static void InvalidateAllByScope(this Cache cache, CacheScope scope, string dependencyKey)
        {
            string scopeName = c_Prefix + scope + "|";
            Remove(cache, scope, key => key.StartsWith(scopeName, StringComparison.Ordinal)
                && key.Substring(scopeName.Length).Split('|').ElementAtOrDefault(1) == dependencyKey);
        }

        private static void Remove(Cache cache, CacheScope scope, Func<string, bool> matches)
        {
            IDictionary items = scope == CacheScope.Context ? HttpContext.Current.Items : null;
            var keys = (items != null ? items.Keys.OfType<string>() : cache.Cast<DictionaryEntry>().Select(e => (string)e.Key)).Where(matches).ToList();
            foreach (string key in keys)
            {
                if (items != null)
                {
                    items.Remove(key);
                }
                else
                {
                    cache.Remove(key);
                }
            }
        }

        private static string ScopePrefix(CacheScope scope)
        {
            string member = String.Empty;
            switch (scope)
            {
                case CacheScope.CurrentCulture:
                    member = CultureInfo.CurrentUICulture.Name;
                    break;
                case CacheScope.UserSession:
                case CacheScope.Session:
                case CacheScope.Operator:
                case CacheScope.User:
                    member = HttpContext.Current != null && HttpContext.Current.User != null ? HttpContext.Current.User.Identity.Name : String.Empty;
                    break;
                case CacheScope.Tenant:
                case CacheScope.TenantSettings:
                    member = GalveTix.Database.DatabaseTenantContext.ContextTenantUID;
                    break;
            }
            return c_Prefix + scope + "|" + member + "|";
        }
    }
}
