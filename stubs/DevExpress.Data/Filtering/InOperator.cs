// Replacement for DevExpress' InOperator (not served by any registry here): the condition that a
// property's value is one of a set of values.
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace DevExpress.Data.Filtering
{
    /// <summary>
    /// Membership is tested with object.Equals and no conversion, so an int property never matches
    /// a long value, while DevExpress' evaluator converts numbers of different types before
    /// comparing them.
    /// </summary>
    public class InOperator : CriteriaOperator
    {
        public InOperator(string propertyName, IEnumerable values)
            : this(new OperandProperty(propertyName), values.Cast<object>().Select(v => v as CriteriaOperator ?? new ConstantValue(v)))
        {
        }

        public InOperator(CriteriaOperator leftOperand, IEnumerable<CriteriaOperator> operands)
        {
            LeftOperand = leftOperand;
            Operands = operands.ToList();
        }

        public CriteriaOperator LeftOperand { get; set; }

        public List<CriteriaOperator> Operands { get; private set; }

        internal override bool Fit(object obj)
        {
            object value = LeftOperand.Evaluate(obj);
            return Operands.Any(o => Equals(o.Evaluate(obj), value));
        }

        public override string ToString()
        {
            return LeftOperand + " In (" + string.Join(", ", Operands.Select(o => o.ToString())) + ")";
        }

        public override T Accept<T>(ICriteriaVisitor<T> visitor)
        {
            return visitor.Visit(this);
        }
    }
}
