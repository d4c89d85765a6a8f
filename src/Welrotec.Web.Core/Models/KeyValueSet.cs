/*
 * A settable pair of an integer key and its text value, with no behavior.
 */
namespace Welrotec.Web.Core.Models
{
    public class KeyValueSet
    {
        public int Key { get; set; }

        public string Value { get; set; }
    }
}
