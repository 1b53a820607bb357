/*
 * Internal request body whose JsonProperty attributes set the JSON names to lowercase oid and
 * PascalCase PolicyNumber exactly as written.
 */
using Newtonsoft.Json;

namespace Galbera.ServicingPortal.Mobile.Core.Models.RequestModels
{
    class DeleteAccountRequestModel
    {
        [JsonProperty("oid")]
        public string oid { get; set; }
        [JsonProperty("PolicyNumber")]
        public string PolicyNumber { get; set; }
    }
}
