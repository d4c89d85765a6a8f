using System;
using System.IO;
using System.Security.Principal;
using System.Web;
using System.Web.Hosting;
using System.Web.Mvc;
using Autofac;
using Autofac.Integration.Mvc;
using Welrotec.Web.Logic.Configuration;

namespace Welrotec.Web.Logic.Example
{
    /// <summary>
    /// Does the part of the web application that hosts this library: builds the container from
    /// <see cref="ResolverModule"/>, hands it to MVC, and runs requests of a signed-in operator.
    /// </summary>
    public static class WebHost
    {
        private static readonly object s_Lock = new object();

        public static void Start()
        {
            lock (s_Lock)
            {
                if (DependencyResolver.Current is AutofacDependencyResolver)
                {
                    return;
                }
                // The application's paths, as ASP.NET gives them to the application's domain.
                AppDomain.CurrentDomain.SetData(".appPath", AppDomain.CurrentDomain.BaseDirectory);
                AppDomain.CurrentDomain.SetData(".appVPath", "/");
                var builder = new ContainerBuilder();
                builder.RegisterModule<ResolverModule>();
                IContainer container = builder.Build();
                // The configuration is read once, as the application starts and before any request.
                container.Resolve<IWebConfiguration>();
                DependencyResolver.SetResolver(new AutofacDependencyResolver(container));
            }
        }

        /// <summary>
        /// Begins a request in which the operator with the login is signed in, with the access rights
        /// (such as "CMLicenses_modify") that the operator's roles grant; disposing it ends the request.
        /// </summary>
        public static IDisposable BeginRequest(string login, params string[] rights)
        {
            Start();
            // The request comes through a worker request on the application's paths, as ASP.NET's
            // host gives it, so that Server.MapPath maps the application's virtual paths.
            var request = new SimpleWorkerRequest("", "", TextWriter.Null);
            HttpContext.Current = new HttpContext(request)
            {
                User = new GenericPrincipal(new GenericIdentity(login), rights)
            };
            return new Request();
        }

        /// <summary>
        /// A service resolved through MVC's dependency resolver, within the current request.
        /// </summary>
        public static T Resolve<T>()
        {
            return (T)DependencyResolver.Current.GetService(typeof(T));
        }

        private sealed class Request : IDisposable
        {
            public void Dispose()
            {
                AutofacDependencyResolver.Current.RequestLifetimeScope.Dispose();
                HttpContext.Current = null;
            }
        }
    }
}
