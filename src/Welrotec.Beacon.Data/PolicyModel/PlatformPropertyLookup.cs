using System.Collections.Generic;

namespace Welrotec.Beacon.Data.PolicyModel
{
    /// <summary>
    /// The policy properties of the inventory agent by platform.
    /// </summary>
    public class PlatformPropertyLookup<T>
    {
        public PlatformPropertyLookup()
        {
            Windows = new PlatformWithProperties<T>("Windows");
            Osx = new PlatformWithProperties<T>("Osx");
            Unix = new PlatformWithProperties<T>("Unix");
        }

        public PlatformWithProperties<T> Windows { get; private set; }

        public PlatformWithProperties<T> Osx { get; private set; }

        public PlatformWithProperties<T> Unix { get; private set; }

        /// <summary>
        /// The platforms that the agent runs on.
        /// </summary>
        public IEnumerable<PlatformWithProperties<T>> TargetedPlatforms
        {
            get { return new[] { Windows, Osx, Unix }; }
        }
    }
}
