/*
 * Loads a JSON embedded resource from the assembly that contains this helper and deserializes it
 * to T with Json.NET.
 */
using System.IO;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;

namespace Galbera.ServicingPortal.Mobile.Core.Helpers
{
    public static class JsonToTypeHelper<T>
    {
        /// <summary>
        /// Reads the embedded json resource whose name ends with the given file name and deserializes it
        /// </summary>
        public static T GetTypeFromJson(string fileName)
        {
            var assembly = typeof(JsonToTypeHelper<T>).GetTypeInfo().Assembly;
            // The first name that equals fileName, or ends in "." followed by it, wins; so
            // "Config.json" matches "App.Resources.Config.json".
            var resourceName = assembly.GetManifestResourceNames().FirstOrDefault(name => name == fileName || name.EndsWith("." + fileName));
            if (resourceName == null)
            {
                // A missing resource throws instead of returning default.
                throw new FileNotFoundException($"Embedded resource {fileName} not found", fileName);
            }

            using (var reader = new StreamReader(assembly.GetManifestResourceStream(resourceName)))
            {
                return JsonConvert.DeserializeObject<T>(reader.ReadToEnd());
            }
        }
    }
}
