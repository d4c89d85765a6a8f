// Replacement for DevExpress' BetweenOperator (not served by any registry here): the test that a value
// lies between two others, both included.
using System.Collections;

namespace DevExpress.Data.Filtering
{
    /// <summary>
    /// Fit evaluates all three operands on the object and compares them with Comparer.Default; a
    /// null tested value never fits.
    /// </summary>
    public class BetweenOperator : CriteriaOperator
    {
        public BetweenOperator(CriteriaOperator testExpression, CriteriaOperator beginExpression, CriteriaOperator endExpression)
        {
            TestExpression = testExpression;
            BeginExpression = beginExpression;
            EndExpression = endExpression;
        }

        public CriteriaOperator TestExpression { get; set; }

        public CriteriaOperator BeginExpression { get; set; }

        public CriteriaOperator EndExpression { get; set; }

        internal override bool Fit(object obj)
        {
            object value = TestExpression.Evaluate(obj);
            return value != null
                && Comparer.Default.Compare(value, BeginExpression.Evaluate(obj)) >= 0
                && Comparer.Default.Compare(value, EndExpression.Evaluate(obj)) <= 0;
        }

        public override string ToString()
        {
            return TestExpression + " Between(" + BeginExpression + ", " + EndExpression + ")";
        }

        public override T Accept<T>(ICriteriaVisitor<T> visitor)
        {
            return visitor.Visit(this);
        }
    }
}
