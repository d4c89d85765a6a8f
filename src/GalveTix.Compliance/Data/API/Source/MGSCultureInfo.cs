using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace GalveTix.Compliance.Data.API.Source
{
    /// <summary>
    /// A language that evidence can be in, by its Windows language code (LCID) as text; the invariant language
    /// stands for no specific language.
    /// </summary>
    public class MGSCultureInfo
    {
        private const int c_CustomCultureLCID = 4096;

        private MGSCultureInfo(CultureInfo culture)
        {
            LCID = culture.LCID.ToString(CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// The language code (LCID) as text.
        /// </summary>
        public string LCID { get; private set; }

        /// <summary>
        /// The invariant language, then the languages of the specific cultures that have a language code of their own, by name.
        /// </summary>
        public static IList<MGSCultureInfo> GetAll()
        {
            IEnumerable<CultureInfo> specific = CultureInfo.GetCultures(CultureTypes.SpecificCultures)
                .Where(c => c.LCID != c_CustomCultureLCID && c.LCID != CultureInfo.InvariantCulture.LCID)
                .GroupBy(c => c.LCID)
                .Select(g => g.First())
                .OrderBy(c => c.EnglishName);
            return new[] { CultureInfo.InvariantCulture }.Concat(specific).Select(c => new MGSCultureInfo(c)).ToList();
        }

        /// <summary>
        /// The English name of the language with the code.
        /// </summary>
        public static string GetLanguageName(string lcid)
        {
            int code = FENLERENCultureInfo.ConvertToLCID(lcid);
            return code == CultureInfo.InvariantCulture.LCID ? "Language Neutral" : CultureInfo.GetCultureInfo(code).EnglishName;
        }
    }
}
