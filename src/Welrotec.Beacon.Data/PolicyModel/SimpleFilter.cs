namespace Welrotec.Beacon.Data.PolicyModel
{
    /// <summary>
    /// A filter that matches devices against a value.
    /// </summary>
    public abstract class SimpleFilter : FilterBase
    {
        public string FilterValue { get; set; }
    }
}
