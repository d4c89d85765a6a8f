using System;
using System.Collections;
using System.Linq;
using DevExpress.Data.Filtering;

namespace Welrotec.Web.Core.Display
{
    /// <summary>
    /// Conditions built from DevExpress criteria operators, and what the grid's filters hold.
    /// </summary>
    public static class DevExpressHelper
    {
        /// <summary>
        /// The condition that the operand's value is one of the values.
        /// </summary>
        public static CriteriaOperator In(CriteriaOperator operand, IEnumerable values)
        {
            return new InOperator(operand, values.Cast<object>().Select(value => value as CriteriaOperator ?? new ConstantValue(value)));
        }

        /// <summary>
        /// Whether the function is the grid's LIKE: a custom function whose first operand names "Like".
        /// </summary>
        public static bool IsLike(FunctionOperator function)
        {
            var name = function.Operands.FirstOrDefault() as OperandValue;
            return function.OperatorType == FunctionOperatorType.Custom && name != null && String.Equals(name.Value as string, "Like", StringComparison.OrdinalIgnoreCase);
        }
    }
}
