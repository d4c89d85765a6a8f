using System;

namespace Welrotec.Web.Core
{
    /// <summary>
    /// Argument checks.
    /// </summary>
    public static class Ensure
    {
        /// <exception cref="ArgumentNullException">value is null.</exception>
        public static void ArgumentNotNull<T>(string name, T value)
        {
            if (value == null)
            {
                throw new ArgumentNullException(name);
            }
        }

        /// <exception cref="ArgumentException">value is null or empty.</exception>
        public static void ArgumentNotEmpty(string name, string value)
        {
            if (String.IsNullOrEmpty(value))
            {
                throw new ArgumentException(name + " must not be empty.", name);
            }
        }
    }
}
