// Replacement for DevExpress' UnaryOperatorType (not served by any registry here).
namespace DevExpress.Data.Filtering
{
    public enum UnaryOperatorType
    {
        Not,
        IsNull
    }
}
