using System;
using Newtonsoft.Json;

namespace Welrotec.Web.Core
{
    /// <summary>
    /// Conversions between values and their text forms.
    /// </summary>
    public static class Conversion
    {
        /// <summary>
        /// The object that a JSON text describes.
        /// </summary>
        /// <param name="json">The JSON text.</param>
        /// <param name="ignoreErrors">Whether a text that can't be read gives the default value rather than an exception.</param>
        public static T FromJSON<T>(string json, bool ignoreErrors)
        {
            try
            {
                return JsonConvert.DeserializeObject<T>(json);
            }
            catch (JsonException)
            {
                if (!ignoreErrors)
                {
                    throw;
                }
                return default(T);
            }
        }
    }
}
