/*
 * Payment initiation response carrying only a trackId string, used exactly as returned.
 */
using Newtonsoft.Json;

namespace Galbera.ServicingPortal.Mobile.Core.Models
{
    public class InitiatePaymentResponseModel : BaseApiResponseModel
    {
        [JsonProperty(PropertyName = "trackId")]
        public string TrackId { get; set; }
    }
}
