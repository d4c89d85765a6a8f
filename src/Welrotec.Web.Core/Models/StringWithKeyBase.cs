namespace Welrotec.Web.Core.Models
{
    /// <summary>
    /// A display value that stands for a key.
    /// </summary>
    public abstract class StringWithKey
    {
        public string Value { get; set; }
    }
}
