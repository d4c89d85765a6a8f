using System.Linq.Expressions;

namespace Welrotec.Web.Core.Extensions
{
    public static class ExpressionExtensions
    {
        /// <summary>
        /// The property path that a lambda expression reads, such as "Contract.Name" for <c>m => m.Contract.Name</c>.
        /// </summary>
        public static string GetExpressionText(this LambdaExpression expression)
        {
            return Conversion.GetExpressionText(expression);
        }
    }
}
