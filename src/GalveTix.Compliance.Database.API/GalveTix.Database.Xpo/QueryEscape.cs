using System;
using System.Text;

namespace GalveTix.Database.Xpo
{
    /// <summary>
    /// Escapes text for use in T-SQL statements.
    /// </summary>
    public static class QueryEscape
    {
        /// <summary>
        /// The text as a pattern of LIKE that matches the text itself.
        /// </summary>
        /// <param name="value">The text.</param>
        /// <param name="addWildcards">Whether the pattern also matches longer texts that contain the text (% around it).</param>
        /// <param name="escapeWildcards">Whether the wildcard characters of the text (%, _ and [) match themselves.</param>
        public static string EscapeLikeString(string value, bool addWildcards, bool escapeWildcards)
        {
            if (value == null)
            {
                return null;
            }
            var pattern = new StringBuilder();
            foreach (char c in value)
            {
                if (escapeWildcards && (c == '%' || c == '_' || c == '['))
                {
                    pattern.Append('[').Append(c).Append(']');
                }
                else
                {
                    pattern.Append(c);
                }
            }
            return addWildcards ? "%" + pattern + "%" : pattern.ToString();
        }
    }
}
