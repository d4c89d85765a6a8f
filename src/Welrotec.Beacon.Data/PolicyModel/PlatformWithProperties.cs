using System.Collections.Generic;

namespace Welrotec.Beacon.Data.PolicyModel
{
    /// <summary>
    /// The policy properties of one platform of the inventory agent.
    /// </summary>
    public class PlatformWithProperties<T>
    {
        public PlatformWithProperties(string platform)
        {
            Platform = platform;
            Properties = new List<T>();
        }

        /// <summary>
        /// The platform's name: Windows, Osx or Unix.
        /// </summary>
        public string Platform { get; private set; }

        public List<T> Properties { get; set; }
    }
}
