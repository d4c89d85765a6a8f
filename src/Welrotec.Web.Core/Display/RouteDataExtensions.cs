using System;
using System.Web.Routing;

namespace Welrotec.Web.Core.Display
{
    /// <summary>
    /// Extensions of a request's route data.
    /// </summary>
    public static class RouteDataExtensions
    {
        /// <summary>
        /// The name of the controller that the route names (its "controller" value), or null where it names none.
        /// </summary>
        public static string GetControllerName(this RouteData routeData)
        {
            object controller;
            return routeData != null && routeData.Values.TryGetValue("controller", out controller) ? Convert.ToString(controller) : null;
        }
    }
}
