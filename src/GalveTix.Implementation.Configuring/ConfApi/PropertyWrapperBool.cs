namespace GalveTix.Implementation.Configuring.ConfApi
{
    /// <summary>
    /// A configuration property holding true or false.
    /// </summary>
    public class PropertyWrapperBool : PropertyWrapper
    {
        public PropertyWrapperBool(string uniqueName, bool defaultValue)
            : base(uniqueName, defaultValue ? "true" : "false")
        {
        }

        public bool Value
        {
            get { return bool.Parse(StringValue); }
        }
    }
}
