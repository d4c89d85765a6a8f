// Replacement for DevExpress' ExpressionEvaluator (not served by any registry here): evaluates a
// criteria operator on objects, as the in-memory store evaluates the conditions of its queries.
namespace DevExpress.Data.Filtering.Helpers
{
    public class ExpressionEvaluator
    {
        private readonly CriteriaOperator m_Criteria;

        /// <summary>
        /// Unlike DevExpress, this constructor takes no EvaluatorContextDescriptor.
        /// </summary>
        public ExpressionEvaluator(CriteriaOperator criteria)
        {
            m_Criteria = criteria;
        }

        /// <summary>
        /// Whether the object meets the condition; no condition is met by every object.
        /// </summary>
        public bool Fit(object obj)
        {
            return ReferenceEquals(m_Criteria, null) || m_Criteria.Fit(obj);
        }

        /// <summary>
        /// The value of the operand for the object.
        /// </summary>
        public object Evaluate(object obj)
        {
            return m_Criteria.Evaluate(obj);
        }
    }
}
