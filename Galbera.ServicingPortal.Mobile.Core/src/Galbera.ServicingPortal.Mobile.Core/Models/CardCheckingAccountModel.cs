/*
 * Response carrying a card type, a Guid token, a success flag and the resulting PaymentOption.
 */
using System;
using Newtonsoft.Json;

namespace Galbera.ServicingPortal.Mobile.Core.Models
{
    public class CardCheckingAccountModel : BaseApiResponseModel
    {
        [JsonProperty(PropertyName = "cardType")]
        public string CardType { get; set; }

        [JsonProperty(PropertyName = "token")]
        public Guid Token { get; set; }

        [JsonProperty(PropertyName = "isSuccess")]
        public bool IsSuccess { get; set; }
        
        [JsonProperty(PropertyName = "paymentOption")]
        public PaymentOption PaymentOption { get; set; }
    }

    /// <summary>
    /// Uses the same JSON keys as PaymentMethodsModel, but PaymentMappingId is kept as a string
    /// here and nothing is bindable.
    /// </summary>
    public class PaymentOption
    {
        [JsonProperty(PropertyName = "paymentMappingId")]
        public string PaymentMappingId { get; set; }
        
        [JsonProperty(PropertyName = "policySummaryId")]
        public long PolicySummaryId { get; set; }
        
        [JsonProperty(PropertyName = "paymentType")]
        public string PaymentType { get; set; }
        
        [JsonProperty(PropertyName = "cardType")]
        public string CardType { get; set; }
        
        [JsonProperty(PropertyName = "number")]
        public string Number { get; set; }
        
        [JsonProperty(PropertyName = "name")]
        public string Name { get; set; }
    }
}
