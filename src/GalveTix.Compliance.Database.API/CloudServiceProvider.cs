using System;
using DevExpress.Xpo;
using GalveTix.Database.API;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// A provider of cloud services on whose computers licences may be used.
    /// </summary>
    public class CloudServiceProvider : DatabaseObject, IComparable<CloudServiceProvider>
    {
        public CloudServiceProvider()
        {
        }

        /// <summary>
        /// A new provider with the name.
        /// </summary>
        public CloudServiceProvider(string name)
        {
            Name = name;
        }

        [Key(true)]
        public int CloudServiceProviderID { get; set; }

        public string Name { get; set; }

        public bool Selected { get; set; }

        /// <summary>
        /// Orders the providers by name.
        /// </summary>
        public int CompareTo(CloudServiceProvider other)
        {
            return other == null ? 1 : String.Compare(Name, other.Name, StringComparison.CurrentCultureIgnoreCase);
        }
    }
}
