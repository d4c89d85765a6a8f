namespace DevExpress.Data.Filtering
{
    /// <summary>
    /// Visits the operators of a criteria tree.
    /// </summary>
    public interface ICriteriaVisitor<T>
    {
    }
}
