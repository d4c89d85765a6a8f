namespace Welrotec.Web.Core.Models
{
    /// <summary>
    /// A property whose inventoried (base) value the operator may override.
    /// </summary>
    public class OverrideablePropertyModel<T>
    {
        public bool AllowOverride { get; set; }

        public T BaseValue { get; set; }

        public T OverriddenValue { get; set; }
    }
}
