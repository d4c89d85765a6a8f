using System.Globalization;

namespace GalveTix.Implementation.Configuring.ConfApi
{
    /// <summary>
    /// A configuration property holding one of a set of numbered choices.
    /// </summary>
    public class PropertyWrapperEnum : PropertyWrapper
    {
        public PropertyWrapperEnum(string uniqueName, int defaultValue)
            : base(uniqueName, defaultValue.ToString(CultureInfo.InvariantCulture))
        {
        }

        public int Value
        {
            get { return int.Parse(StringValue, CultureInfo.InvariantCulture); }
        }
    }
}
