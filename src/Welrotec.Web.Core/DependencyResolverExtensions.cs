using System;
using System.Web.Mvc;

namespace Welrotec.Web.Core
{
    public static class DependencyResolverExtensions
    {
        /// <summary>
        /// The service, resolved through MVC's dependency resolver.
        /// </summary>
        /// <exception cref="InvalidOperationException">No service of the type is registered.</exception>
        public static T EnsureService<T>(this IDependencyResolver resolver) where T : class
        {
            T service = resolver.GetService<T>();
            if (service == null)
            {
                throw new InvalidOperationException("No service of type " + typeof(T).FullName + " is registered.");
            }
            return service;
        }
    }
}
