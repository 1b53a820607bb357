/*
 * Response model carrying the convenience fee, kept as the server's string.
 */
using Newtonsoft.Json;

namespace Galbera.ServicingPortal.Mobile.Core.Models
{
    public class BillingConvenienceFeesModel: BaseApiResponseModel
    {
        [JsonProperty(PropertyName = "convenienceFee")]
        public string ConvenienceFees { get; set; }

    }
}
