/*
 * Json.NET converter for strings that title-cases values on read and writes them back unchanged.
 */
using System;
using System.Globalization;
using Newtonsoft.Json;

namespace Galbera.ServicingPortal.Mobile.Core.Helpers.Convertors
{
    /// <summary>
    /// Reads strings in title case, e.g. "JOHN DOE" becomes "John Doe"
    /// </summary>
    public class JsonStringTitleCaseConvertor : JsonConverter
    {
        public override bool CanConvert(Type objectType)
        {
            return objectType == typeof(string);
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            var text = reader.Value?.ToString();
            // Lowercasing first matters because ToTitleCase leaves all-uppercase words unchanged.
            // Null and empty values pass through, and non-string tokens use their ToString text.
            return string.IsNullOrEmpty(text) ? text : CultureInfo.InvariantCulture.TextInfo.ToTitleCase(text.ToLowerInvariant());
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            writer.WriteValue(value as string);
        }
    }
}
