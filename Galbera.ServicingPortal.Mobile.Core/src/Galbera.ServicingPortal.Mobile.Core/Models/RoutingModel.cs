/*
 * Reads a name and an isValid flag from JSON; IsValid is false when the key is absent.
 */
using Newtonsoft.Json;

namespace Galbera.ServicingPortal.Mobile.Core.Models
{
    public class RoutingModel : BaseApiResponseModel
    {
        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("isValid")]
        public bool IsValid { get; set; }
    }
}
