using System;

namespace Welrotec.BatchProcessing
{
    /// <summary>
    /// Reading the properties that a batch task's message carries.
    /// </summary>
    public static class TaskPropertyNames
    {
        /// <summary>
        /// Whether a property's text says true; a property that is missing or not a boolean gives the default.
        /// </summary>
        public static bool IsTrue(string value, bool defaultValue)
        {
            bool result;
            return Boolean.TryParse(value, out result) ? result : defaultValue;
        }
    }
}
