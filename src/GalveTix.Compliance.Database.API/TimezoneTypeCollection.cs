using System.Collections.Generic;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// Time zones.
    /// </summary>
    public class TimezoneTypeCollection : List<TimezoneType>
    {
        /// <summary>
        /// Sorts the time zones by the value of a property.
        /// </summary>
        public void Sort(string propertyName)
        {
            var property = typeof(TimezoneType).GetProperty(propertyName);
            Sort((a, b) => Comparer<object>.Default.Compare(property.GetValue(a), property.GetValue(b)));
        }
    }
}
