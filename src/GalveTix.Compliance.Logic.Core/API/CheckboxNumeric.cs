namespace GalveTix.Compliance.Logic.Core.API
{
    /// <summary>
    /// A number that applies only where its box is checked.
    /// </summary>
    public class CheckboxNumeric
    {
        public bool CheckedValue { get; set; }

        public int? NumericValue { get; set; }
    }
}
