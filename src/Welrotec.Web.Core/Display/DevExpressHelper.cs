using System.Collections;
using System.Linq;
using DevExpress.Data.Filtering;

namespace Welrotec.Web.Core.Display
{
    /// <summary>
    /// Conditions built from DevExpress criteria operators.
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
    }
}
