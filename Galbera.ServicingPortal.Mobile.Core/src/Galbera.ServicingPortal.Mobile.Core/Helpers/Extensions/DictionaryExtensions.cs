/*
 * Serializes a string-to-string dictionary into JSON object text with Json.NET, with the keys
 * becoming property names.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Galbera.ServicingPortal.Mobile.Core.Helpers.Extensions
{
    public static class DictionaryExtensions
    {
        public static string GetJsonString(this Dictionary<string, string> dictionary)
        {
            return JsonConvert.SerializeObject(dictionary);
        }
    }
}
