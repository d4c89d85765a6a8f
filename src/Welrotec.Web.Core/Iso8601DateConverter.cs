/*
 * Newtonsoft.Json asks CanConvert whether a property's type is a date, then calls WriteJson to
 * write it as second-precision text and ReadJson to turn JSON back into a DateTime.
 */
using System;
using System.Globalization;
using Newtonsoft.Json;

namespace Welrotec.Web.Core
{
    /// <summary>
    /// Writes dates as ISO 8601 text (yyyy-MM-ddTHH:mm:ssZ for UTC dates, with no zone otherwise) and reads
    /// them back; null stays null.
    /// </summary>
    public class Iso8601DateConverter : JsonConverter
    {
        public override bool CanConvert(Type objectType)
        {
            // Nullable dates are accepted too, so a null value reaches WriteJson and ReadJson.
            return objectType == typeof(DateTime) || objectType == typeof(DateTime?);
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            if (value == null)
            {
                writer.WriteNull();
                return;
            }
            var date = (DateTime)value;
            // Local and unspecified times are both written without a zone, and fractions of a
            // second are dropped: 03:04:05.678 UTC becomes "…T03:04:05Z".
            writer.WriteValue(date.ToString(date.Kind == DateTimeKind.Utc ? "yyyy-MM-dd'T'HH:mm:ss'Z'" : "yyyy-MM-dd'T'HH:mm:ss", CultureInfo.InvariantCulture));
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            if (reader.TokenType == JsonToken.Null)
            {
                return null;
            }
            // The reader may already have parsed the text into a DateTime.
            if (reader.TokenType == JsonToken.Date)
            {
                return (DateTime)reader.Value;
            }
            // RoundtripKind gives a trailing "Z" the Utc kind and no zone the Unspecified kind, so
            // written values read back with their kind.
            return DateTime.Parse((string)reader.Value, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);
        }
    }
}
