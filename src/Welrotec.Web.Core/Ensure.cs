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

        /// <exception cref="InvalidOperationException">value is null.</exception>
        public static void NotNull<T>(string name, T value)
        {
            if (value == null)
            {
                throw new InvalidOperationException(name + " must not be null.");
            }
        }

        /// <exception cref="ArgumentOutOfRangeException">value is not greater than zero.</exception>
        public static void ArgumentPositive(string name, int? value)
        {
            if (value == null || value <= 0)
            {
                throw new ArgumentOutOfRangeException(name, value, name + " must be positive.");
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

        /// <exception cref="InvalidOperationException">value is null or empty.</exception>
        public static void NotEmpty(string name, string value)
        {
            if (String.IsNullOrEmpty(value))
            {
                throw new InvalidOperationException(name + " must not be empty.");
            }
        }

        /// <summary>
        /// The value, which must exist.
        /// </summary>
        /// <exception cref="InvalidOperationException">value is null.</exception>
        public static T MustExist<T>(this string name, T value)
        {
            if (value == null)
            {
                throw new InvalidOperationException(name + " must exist.");
            }
            return value;
        }

        /// <summary>
        /// The text, which must not be empty.
        /// </summary>
        /// <exception cref="InvalidOperationException">value is null or empty.</exception>
        public static string MustNotBeEmpty(string name, string value)
        {
            NotEmpty(name, value);
            return value;
        }

        /// <exception cref="InvalidOperationException">value is not null.</exception>
        public static void MustBeNull<T>(string name, T value)
        {
            if (value != null)
            {
                throw new InvalidOperationException(name + " must be null.");
            }
        }
    }
}
