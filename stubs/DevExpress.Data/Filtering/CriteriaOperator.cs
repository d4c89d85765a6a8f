// Replacement for DevExpress' CriteriaOperator (not served by any registry here): a condition on the
// properties of persistent objects, evaluated over the objects of the in-memory store.
using System;
using System.Collections.Generic;
using System.Linq;

namespace DevExpress.Data.Filtering
{
    public abstract class CriteriaOperator
    {
        /// <summary>
        /// The condition that the text states, in the criteria language that <see cref="CriteriaParser"/> reads (as
        /// ToString writes it), each <c>?</c> taking the next of the parameters; other criteria language throws,
        /// naming the text.
        /// </summary>
        public static CriteriaOperator Parse(string criteria, params object[] parameters)
        {
            return CriteriaParser.Parse(criteria, parameters);
        }

        /// <summary>
        /// The conditions joined by AND; null ones are left out, and one alone is given as it is.
        /// </summary>
        public static CriteriaOperator And(IEnumerable<CriteriaOperator> operands)
        {
            return Join(GroupOperatorType.And, operands);
        }

        public static CriteriaOperator And(params CriteriaOperator[] operands)
        {
            return Join(GroupOperatorType.And, operands);
        }

        /// <summary>
        /// The conditions joined by OR; null ones are left out, and one alone is given as it is.
        /// </summary>
        public static CriteriaOperator Or(IEnumerable<CriteriaOperator> operands)
        {
            return Join(GroupOperatorType.Or, operands);
        }

        public static CriteriaOperator Or(params CriteriaOperator[] operands)
        {
            return Join(GroupOperatorType.Or, operands);
        }

        private static CriteriaOperator Join(GroupOperatorType type, IEnumerable<CriteriaOperator> operands)
        {
            CriteriaOperator[] list = operands.Where(o => !ReferenceEquals(o, null)).ToArray();
            return list.Length == 0 ? null : list.Length == 1 ? list[0] : new GroupOperator(type, list);
        }

        /// <summary>
        /// Whether the object meets the condition.
        /// </summary>
        internal virtual bool Fit(object obj)
        {
            return Convert.ToBoolean(Evaluate(obj));
        }

        /// <summary>
        /// The value of the operand for the object: a condition gives whether the object meets it.
        /// </summary>
        internal virtual object Evaluate(object obj)
        {
            return Fit(obj);
        }

        /// <summary>
        /// Gives the operator to the visitor's method for its kind; an operand that the visitor has no method for
        /// throws, naming its kind.
        /// </summary>
        public virtual T Accept<T>(ICriteriaVisitor<T> visitor)
        {
            throw new NotSupportedException(GetType().Name);
        }
    }
}
