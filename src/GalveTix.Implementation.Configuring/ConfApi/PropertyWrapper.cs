namespace GalveTix.Implementation.Configuring.ConfApi
{
    /// <summary>
    /// A configuration property of the beacon policy: its unique name, its default and its value as text.
    /// </summary>
    public abstract class PropertyWrapper
    {
        protected PropertyWrapper(string uniqueName, string defaultValue)
        {
            UniqueName = uniqueName;
            DefaultValue = defaultValue;
            StringValue = defaultValue;
        }

        public string UniqueName { get; private set; }

        public string DefaultValue { get; private set; }

        /// <summary>
        /// The value as text: the default until a value is set.
        /// </summary>
        public string StringValue { get; set; }
    }
}
