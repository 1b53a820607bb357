/*
 * Payment confirmation result: a success flag and the reference number returned with it.
 */
using Newtonsoft.Json;

namespace Galbera.ServicingPortal.Mobile.Core.Models
{
    public class ConfirmPaymentResponseModel : BaseApiResponseModel
    {
        [JsonProperty(PropertyName = "isSuccess")]
        public bool IsSuccess { get; set; }

        [JsonProperty(PropertyName = "referenceNumber")]
        public string ReferenceNumber { get; set; }
    }
}
