/*
 * Json.NET converter for DateTimeOffset and its nullable form. It accepts values the reader has
 * already parsed or raw strings, and writes invariant ISO 8601 text.
 */
using System;
using System.Globalization;
using Newtonsoft.Json;

namespace Galbera.ServicingPortal.Mobile.Core.Helpers.Convertors
{
    /// <summary>
    /// Reads ISO dates into DateTimeOffset, a null or empty date gives the default value
    /// </summary>
    public class FixedIsoDateTimeOffsetConverter : JsonConverter
    {
        public override bool CanConvert(Type objectType)
        {
            return objectType == typeof(DateTimeOffset) || objectType == typeof(DateTimeOffset?);
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            // Depending on the serializer's date parse handling, the reader may supply a
            // DateTimeOffset, a DateTime or a string.
            switch (reader.Value)
            {
                case DateTimeOffset dateTimeOffset:
                    return dateTimeOffset;
                case DateTime dateTime:
                    // The offset follows the DateTime's Kind: UTC gives +00:00, and any other Kind
                    // gives the local offset.
                    return new DateTimeOffset(dateTime);
                case string text when !string.IsNullOrWhiteSpace(text):
                    // A string that has no offset is read as local time.
                    return DateTimeOffset.Parse(text, CultureInfo.InvariantCulture, DateTimeStyles.AssumeLocal);
                default:
                    return objectType == typeof(DateTimeOffset) ? default(DateTimeOffset) : (DateTimeOffset?)null;
            }
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            // The F digits drop trailing zeros, so whole seconds print with no fraction, followed
            // by an offset such as +02:00.
            writer.WriteValue(((DateTimeOffset)value).ToString("yyyy-MM-dd'T'HH:mm:ss.FFFFFFFzzz", CultureInfo.InvariantCulture));
        }
    }
}
