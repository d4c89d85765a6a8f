/*
 * Text property whose Value is StringValue unchanged: the default until StringValue is set, with
 * no parsing, so any text, null included, passes through.
 */
namespace GalveTix.Implementation.Configuring.ConfApi
{
    /// <summary>
    /// A configuration property holding text.
    /// </summary>
    public class PropertyWrapperString : PropertyWrapper
    {
        public PropertyWrapperString(string uniqueName, string defaultValue)
            : base(uniqueName, defaultValue)
        {
        }

        public string Value
        {
            get { return StringValue; }
        }
    }
}
