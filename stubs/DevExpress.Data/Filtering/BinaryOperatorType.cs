// Replacement for DevExpress' BinaryOperatorType (not served by any registry here): the comparisons of
// a BinaryOperator.
namespace DevExpress.Data.Filtering
{
    public enum BinaryOperatorType
    {
        Equal,
        NotEqual,
        Greater,
        Less,
        LessOrEqual,
        GreaterOrEqual,
        Like
    }
}
