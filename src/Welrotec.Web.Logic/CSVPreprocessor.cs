using System.Globalization;
using System.Text.RegularExpressions;

namespace Welrotec.Web.Logic
{
    /// <summary>
    /// Rewrites one line of delimited text so every field is wrapped in double quotes. Fields that
    /// are already quoted stay quoted once.
    /// </summary>
    public static class CSVPreprocessor
    {
        public static string AddQuotes(string p_InputText, string p_ListSeparator)
        {
            // An empty line yields null, which ParseCSVForRecordCountAndQuotes uses to skip the
            // line.
            if (p_InputText == string.Empty)
            {
                return null;
            }

            // replace carriage return and new line with just new line to avoid creating a spurious line
            p_InputText = Regex.Replace(p_InputText, @"(\n|\r)+", "\n", RegexOptions.Multiline);

            // match everything between two restricted characters (delimiter or start of line/end of end of line) except if
            // that part is already qouted - this avoid double quoting.  All entries that are already quoted are maintained.
            // This only matches the first occurance of a delimiter.
            string pattern = string.Format(@"(?<=\{0}|^)(?:\s*)(((?:"")(?<field>.*?)(?:""))|(?<field>[^\{0}\s].*?))(?:\s*)(?=\{0}|$)", p_ListSeparator);
            string evaluator = @"""${field}""";   // replaces occurrance with quoted version
            // The separator is placed after a backslash in both patterns, so it is matched as one
            // literal character.
            string result = Regex.Replace(p_InputText, pattern, evaluator, RegexOptions.Multiline);

            // remove entries that are empty and not quoted - i.e. create empty columns
            string pattern2 = string.Format(@"(?<=\{0}|^)(?:\s*)(?=\{0}|$)", p_ListSeparator);
            result = Regex.Replace(result, pattern2, "", RegexOptions.Multiline);
            return result;
        }

        public static string AddQuotes(string p_InputText)
        {
            // Uses the current culture's list separator, so the same text can split into different
            // fields under ';' and ',' cultures.
            return AddQuotes(p_InputText, CultureInfo.CurrentCulture.TextInfo.ListSeparator);
        }
    }
}
