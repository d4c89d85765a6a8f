// Replacement for DevExpress' UnaryOperator (not served by any registry here): the negation of a
// condition, or the test that a value is null.
namespace DevExpress.Data.Filtering
{
    public class UnaryOperator : CriteriaOperator
    {
        public UnaryOperator(UnaryOperatorType operatorType, CriteriaOperator operand)
        {
            OperatorType = operatorType;
            Operand = operand;
        }

        public UnaryOperatorType OperatorType { get; set; }

        public CriteriaOperator Operand { get; set; }

        internal override bool Fit(object obj)
        {
            // Every type but Not acts as IsNull here, unlike DevExpress.
            return OperatorType == UnaryOperatorType.Not ? !Operand.Fit(obj) : Operand.Evaluate(obj) == null;
        }

        public override string ToString()
        {
            return OperatorType == UnaryOperatorType.Not ? "Not (" + Operand + ")" : Operand + " Is Null";
        }

        public override T Accept<T>(ICriteriaVisitor<T> visitor)
        {
            return visitor.Visit(this);
        }
    }
}
