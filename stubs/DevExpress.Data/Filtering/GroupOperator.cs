// Replacement for DevExpress' GroupOperator (not served by any registry here): conditions joined by
// AND or by OR.
using System.Collections.Generic;
using System.Linq;

namespace DevExpress.Data.Filtering
{
    public class GroupOperator : CriteriaOperator
    {
        public GroupOperator(GroupOperatorType type, params CriteriaOperator[] operands)
        {
            OperatorType = type;
            Operands = operands.ToList();
        }

        public GroupOperatorType OperatorType { get; set; }

        public List<CriteriaOperator> Operands { get; private set; }

        internal override bool Fit(object obj)
        {
            return OperatorType == GroupOperatorType.And ? Operands.All(o => o.Fit(obj)) : Operands.Any(o => o.Fit(obj));
        }

        public override string ToString()
        {
            return string.Join(OperatorType == GroupOperatorType.And ? " And " : " Or ", Operands.Select(CriteriaParser.FormatOperand));
        }

        public override T Accept<T>(ICriteriaVisitor<T> visitor)
        {
            return visitor.Visit(this);
        }
    }
}
