// Replacement for DevExpress' FunctionOperatorType (not served by any registry here).
namespace DevExpress.Data.Filtering
{
    public enum FunctionOperatorType
    {
        Custom,
        StartsWith,
        EndsWith,
        Contains
    }
}
