using System;

namespace GalveTix.Implementation.Configuring.ConfApi
{
    /// <summary>
    /// Marks a view-model property as holding the beacon policy property of the name.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class BeaconAttribute : Attribute
    {
        /// <summary>
        /// The name is kept as given; nothing here checks it against the policy.
        /// </summary>
        public BeaconAttribute(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }
    }
}
