// Replacement for DevExpress' NotOperator (not served by any registry here).
namespace DevExpress.Data.Filtering
{
    public class NotOperator : UnaryOperator
    {
        public NotOperator(CriteriaOperator operand)
            : base(UnaryOperatorType.Not, operand)
        {
        }
    }
}
