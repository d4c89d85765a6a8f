// Replacement for DevExpress' GroupOperatorType (not served by any registry here): how a GroupOperator
// joins its conditions.
namespace DevExpress.Data.Filtering
{
    public enum GroupOperatorType
    {
        And,
        Or
    }
}
