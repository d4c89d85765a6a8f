using System.IO;
using Newtonsoft.Json;

namespace Welrotec.Import.Services.Utility
{
    /// <summary>
    /// Reading JSON.
    /// </summary>
    public static class JsonExtensions
    {
        /// <summary>
        /// The object that the stream's JSON text describes.
        /// </summary>
        public static T FromJson<T>(this Stream stream)
        {
            using (var reader = new StreamReader(stream))
            {
                return JsonConvert.DeserializeObject<T>(reader.ReadToEnd());
            }
        }
    }
}
