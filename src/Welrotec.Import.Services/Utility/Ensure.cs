using System;

namespace Welrotec.Import.Services.Utility
{
    /// <summary>
    /// Argument checks.
    /// </summary>
    public static class Ensure
    {
        /// <exception cref="ArgumentException">value is null or empty.</exception>
        public static void NotEmpty(string value, string name)
        {
            if (String.IsNullOrEmpty(value))
            {
                throw new ArgumentException(name + " must not be empty.", name);
            }
        }
    }
}
