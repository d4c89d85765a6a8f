namespace Welrotec.Web.Core.Models
{
    /// <summary>
    /// A value of a report's parameters that a query takes in another form than its own: a single value, or an
    /// object whose properties are each a parameter (named after the parameter and the property).
    /// </summary>
    public interface ISqlConvertible
    {
        /// <summary>
        /// The value as the query takes it.
        /// </summary>
        object ToSqlValue();
    }
}
