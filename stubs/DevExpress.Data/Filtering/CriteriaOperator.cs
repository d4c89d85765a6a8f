// Replacement for DevExpress' CriteriaOperator (not served by any registry here): a condition on the
// properties of persistent objects, evaluated over the objects of the in-memory store.
namespace DevExpress.Data.Filtering
{
    public abstract class CriteriaOperator
    {
        /// <summary>
        /// Whether the object meets the condition.
        /// </summary>
        internal abstract bool Fit(object obj);
    }
}
