namespace Welrotec.Web.Core.Persistence
{
    /// <summary>
    /// A property that an edit changed while someone else changed it to another value.
    /// </summary>
    public class ConcurrencyConflict
    {
        public string PropertyName { get; set; }

        public object EditedValue { get; set; }

        public object CurrentValue { get; set; }
    }
}
