using System.Linq;
using System.Web;
using System.Web.Mvc;
using GalveTix.Compliance.Database.API;

namespace Welrotec.Web.Core.Display
{
    /// <summary>
    /// Extensions of the ASP.NET request context.
    /// </summary>
    public static class HttpContextExtensions
    {
        private const string OperatorIDKey = "Welrotec.Web.Core.OperatorID";

        /// <summary>
        /// The context as an <see cref="HttpContextBase"/>.
        /// </summary>
        public static HttpContextBase Wrapper(this HttpContext context)
        {
            return new HttpContextWrapper(context);
        }

        /// <summary>
        /// The ID of the operator signed in to the request, or -1 if no operator is signed in.
        /// </summary>
        public static int GetOperatorID(this HttpContextBase context)
        {
            if (context.User == null || !context.User.Identity.IsAuthenticated)
            {
                return -1;
            }
            object operatorID = context.Items[OperatorIDKey];
            if (operatorID == null)
            {
                var databaseLayer = (IComplianceDatabaseLayer)DependencyResolver.Current.GetService(typeof(IComplianceDatabaseLayer));
                ComplianceOperator signedIn = databaseLayer.GetXpoSession().Query<ComplianceOperator>()
                    .FirstOrDefault(o => o.OperatorLogin == context.User.Identity.Name);
                context.Items[OperatorIDKey] = operatorID = signedIn == null ? -1 : signedIn.ComplianceOperatorID;
            }
            return (int)operatorID;
        }
    }
}
