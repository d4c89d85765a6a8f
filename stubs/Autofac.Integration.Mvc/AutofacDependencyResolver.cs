// Replacement for Autofac.Integration.Mvc (not served by any registry here): MVC's dependency
// resolver over an Autofac container. Services are resolved from the current request's lifetime
// scope, which is begun on first use within an HttpContext and kept in its Items.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using Autofac;

namespace Autofac.Integration.Mvc
{
    public class AutofacDependencyResolver : IDependencyResolver
    {
        /// <summary>
        /// The tag of the lifetime scope that is begun for each request.
        /// </summary>
        public const string RequestLifetimeScopeTag = "AutofacWebRequest";

        private readonly ILifetimeScope m_Container;

        public AutofacDependencyResolver(ILifetimeScope container)
        {
            if (container == null)
            {
                throw new ArgumentNullException("container");
            }
            m_Container = container;
        }

        public static AutofacDependencyResolver Current
        {
            get { return DependencyResolver.Current as AutofacDependencyResolver; }
        }

        public ILifetimeScope ApplicationContainer
        {
            get { return m_Container; }
        }

        /// <summary>
        /// The lifetime scope of the current request, or the container outside a request.
        /// </summary>
        public ILifetimeScope RequestLifetimeScope
        {
            get
            {
                HttpContext context = HttpContext.Current;
                if (context == null)
                {
                    return m_Container;
                }
                var scope = context.Items[typeof(ILifetimeScope)] as ILifetimeScope;
                if (scope == null)
                {
                    context.Items[typeof(ILifetimeScope)] = scope = m_Container.BeginLifetimeScope(RequestLifetimeScopeTag);
                }
                return scope;
            }
        }

        public object GetService(Type serviceType)
        {
            return RequestLifetimeScope.ResolveOptional(serviceType);
        }

        public IEnumerable<object> GetServices(Type serviceType)
        {
            var enumerableType = typeof(IEnumerable<>).MakeGenericType(serviceType);
            return ((IEnumerable<object>)RequestLifetimeScope.Resolve(enumerableType)).ToArray();
        }
    }
}
