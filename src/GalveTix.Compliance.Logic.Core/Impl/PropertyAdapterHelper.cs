using System;
using System.Web;

namespace GalveTix.Compliance.Logic.Core.Impl
{
    /// <summary>
    /// What the property adapters take from the current request.
    /// </summary>
    public static class PropertyAdapterHelper
    {
        /// <summary>
        /// The login of the operator signed in to the current request, or of the process's user where none is.
        /// </summary>
        public static string CurrentDomainUser
        {
            get { return HttpContext.Current != null && HttpContext.Current.User != null ? HttpContext.Current.User.Identity.Name : Environment.UserName; }
        }
    }
}
