using System;
using System.Linq;
using System.Linq.Expressions;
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
    
        /// <summary>
        /// Gives a request item a value until the returned object is disposed, when its former value comes back.
        /// </summary>
        public static IDisposable BeginPushRequestItem<T>(this HttpContextBase context, Expression<Func<RequestItems, T>> item, T value)
        {
            string key = RequestItemKey(item);
            object former = context.Items[key];
            context.Items[key] = value;
            return new PushedRequestItem(() => context.Items[key] = former);
        }

        /// <summary>
        /// The value of a request item, or its default value where the request has none.
        /// </summary>
        public static T GetRequestItem<T>(this HttpContextBase context, Expression<Func<RequestItems, T>> item)
        {
            return GetRequestItem(context, item, default(T));
        }

        /// <summary>
        /// The value of a request item, or the default value given where the request has none.
        /// </summary>
        public static T GetRequestItem<T>(this HttpContextBase context, Expression<Func<RequestItems, T>> item, T defaultValue)
        {
            object value = context.Items[RequestItemKey(item)];
            return value is T ? (T)value : defaultValue;
        }

        private static string RequestItemKey(LambdaExpression item)
        {
            return typeof(RequestItems).FullName + "." + Conversion.GetExpressionText(item);
        }

        private sealed class PushedRequestItem : IDisposable
        {
            private readonly Action m_Pop;

            public PushedRequestItem(Action pop)
            {
                m_Pop = pop;
            }

            public void Dispose()
            {
                m_Pop();
            }
        }

        /// <summary>
        /// Whether the request is the first load of its page rather than a callback of the page's script
        /// (which sends the header "X-Requested-With").
        /// </summary>
        public static bool IsFirstLoad(this HttpContextBase context)
        {
            return String.IsNullOrEmpty(context.Request.Headers["X-Requested-With"]);
        }
    }
}
