// Replacement for DevExpress' ICriteriaVisitor (not served by any registry here).
namespace DevExpress.Data.Filtering
{
    /// <summary>
    /// Visits the operators of a criteria tree, each giving a result of type T.
    /// </summary>
    public interface ICriteriaVisitor<T>
    {
        T Visit(BetweenOperator theOperator);

        T Visit(BinaryOperator theOperator);

        T Visit(UnaryOperator theOperator);

        T Visit(InOperator theOperator);

        T Visit(GroupOperator theOperator);

        T Visit(OperandValue theOperand);

        T Visit(FunctionOperator theOperator);
    }
}
