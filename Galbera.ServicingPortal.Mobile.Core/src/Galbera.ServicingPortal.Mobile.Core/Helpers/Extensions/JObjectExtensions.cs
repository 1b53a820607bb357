using Newtonsoft.Json.Linq;

namespace Galbera.ServicingPortal.Mobile.Core.Helpers.Extensions
{
    public static class JObjectExtensions
    {
        /// <summary>
        /// Returns the value for a key, dots in the key walk into nested objects (e.g. chatConfig.targetName)
        /// </summary>
        public static string GetString(this JObject jObject, string key)
        {
            return jObject?.SelectToken(key)?.ToString() ?? string.Empty;
        }

        /// <summary>
        /// Missing, non-numeric or out-of-range values give 0.
        /// </summary>
        public static int GetInt(this JObject jObject, string key)
        {
            return int.TryParse(jObject.GetString(key), out var value) ? value : 0;
        }

        /// <summary>
        /// Returns false unless the value parses as true. The "True" text of a JSON boolean parses.
        /// </summary>
        public static bool GetBool(this JObject jObject, string key)
        {
            return bool.TryParse(jObject.GetString(key), out var value) && value;
        }
    }
}
