// Replacement for DevExpress' FunctionOperator (not served by any registry here): a text function of a
// property (starts with, ends with, contains).
using System;
using System.Collections.Generic;
using System.Linq;

namespace DevExpress.Data.Filtering
{
    /// <summary>
    /// Only StartsWith, EndsWith and Contains are evaluated here, ignoring case, and any other type
    /// throws, while DevExpress' FunctionOperator evaluates many more functions.
    /// </summary>
    public class FunctionOperator : CriteriaOperator
    {
        public FunctionOperator(FunctionOperatorType operatorType, params CriteriaOperator[] operands)
        {
            OperatorType = operatorType;
            Operands = operands.ToList();
        }

        public FunctionOperatorType OperatorType { get; set; }

        public List<CriteriaOperator> Operands { get; private set; }

        internal override bool Fit(object obj)
        {
            string text = Convert.ToString(Operands[0].Evaluate(obj)) ?? string.Empty;
            string part = Convert.ToString(Operands[1].Evaluate(obj)) ?? string.Empty;
            switch (OperatorType)
            {
                case FunctionOperatorType.StartsWith:
                    return text.StartsWith(part, StringComparison.OrdinalIgnoreCase);
                case FunctionOperatorType.EndsWith:
                    return text.EndsWith(part, StringComparison.OrdinalIgnoreCase);
                case FunctionOperatorType.Contains:
                    return text.IndexOf(part, StringComparison.OrdinalIgnoreCase) >= 0;
                default:
                    throw new NotSupportedException(OperatorType.ToString());
            }
        }

        public override string ToString()
        {
            return OperatorType + "(" + string.Join(", ", Operands.Select(o => o.ToString())) + ")";
        }

        public override T Accept<T>(ICriteriaVisitor<T> visitor)
        {
            return visitor.Visit(this);
        }
    }
}
