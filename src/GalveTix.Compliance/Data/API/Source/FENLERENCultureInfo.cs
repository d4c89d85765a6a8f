using System;
using System.Globalization;

namespace GalveTix.Compliance.Data.API.Source
{
    /// <summary>
    /// The language of evidence as inventory reports it: a new instance is the invariant language, which stands for
    /// no specific language; languages are kept by their Windows language code (LCID) as text.
    /// </summary>
    public class FENLERENCultureInfo
    {
        public FENLERENCultureInfo()
        {
            LCID = CultureInfo.InvariantCulture.LCID.ToString(CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// The language code (LCID) as text.
        /// </summary>
        public string LCID { get; private set; }

        /// <summary>
        /// The LCID of a language given by its LCID (as text) or by its culture name (such as "en-US").
        /// </summary>
        public static int ConvertToLCID(string language)
        {
            int lcid;
            if (Int32.TryParse(language, NumberStyles.Integer, CultureInfo.InvariantCulture, out lcid))
            {
                return lcid;
            }
            return CultureInfo.GetCultureInfo(language.Trim()).LCID;
        }
    }
}
