namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// An ID with a name: the resource that translates it and the name's default text.
    /// </summary>
    public class NameIDInfoI18N
    {
        public NameIDInfoI18N()
        {
        }

        public NameIDInfoI18N(int id, string resourceName, string defaultValue)
        {
            ID = id;
            ResourceName = resourceName;
            DefaultValue = defaultValue;
        }

        public int ID { get; set; }

        public string ResourceName { get; set; }

        public string DefaultValue { get; set; }

        /// <summary>
        /// The default text, under the name that some callers give it.
        /// </summary>
        public string DefaultDescription
        {
            get { return DefaultValue; }
            set { DefaultValue = value; }
        }

        /// <summary>
        /// The name as it is shown: its default text, the one language that the database holds.
        /// </summary>
        public string DisplayName
        {
            get { return DefaultValue; }
        }
    }
}
