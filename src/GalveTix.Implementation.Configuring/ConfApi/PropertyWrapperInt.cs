/*
 * Stores the default as invariant-culture text and parses StringValue on each read of Value, so
 * "42" gives 42. Text that is not a whole number makes int.Parse throw.
 */
using System.Globalization;

namespace GalveTix.Implementation.Configuring.ConfApi
{
    /// <summary>
    /// A configuration property holding a whole number.
    /// </summary>
    public class PropertyWrapperInt : PropertyWrapper
    {
        public PropertyWrapperInt(string uniqueName, int defaultValue)
            : base(uniqueName, defaultValue.ToString(CultureInfo.InvariantCulture))
        {
        }

        public int Value
        {
            get { return int.Parse(StringValue, CultureInfo.InvariantCulture); }
        }
    }
}
