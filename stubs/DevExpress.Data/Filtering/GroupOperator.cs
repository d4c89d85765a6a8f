// Replacement for DevExpress' GroupOperator (not served by any registry here): conditions joined by
// AND or by OR.
using System.Linq;

namespace DevExpress.Data.Filtering
{
    public class GroupOperator : CriteriaOperator
    {
        private readonly GroupOperatorType m_Type;
        private readonly CriteriaOperator[] m_Operands;

        public GroupOperator(GroupOperatorType type, params CriteriaOperator[] operands)
        {
            m_Type = type;
            m_Operands = operands;
        }

        internal override bool Fit(object obj)
        {
            return m_Type == GroupOperatorType.And ? m_Operands.All(o => o.Fit(obj)) : m_Operands.Any(o => o.Fit(obj));
        }
    }
}
