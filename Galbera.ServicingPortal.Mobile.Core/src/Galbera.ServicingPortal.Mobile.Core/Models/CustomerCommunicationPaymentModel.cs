/*
 * Plain JSON payload with recipient name and email, policy number and owner, payment date, charged
 * amount and reference number. It has no base class, so it raises no change notification, and
 * ChargedAmount is an int, holding whole units only.
 */
using System;
using Newtonsoft.Json;

namespace Galbera.ServicingPortal.Mobile.Core.Models
{
    public class CustomerCommunicationPaymentModel
    {
        [JsonProperty(PropertyName = "firstName")]
        public string FirstName { get; set; }
        [JsonProperty(PropertyName = "policyNumber")]
        public string PolicyNumber { get; set; }

        [JsonProperty(PropertyName = "emailAddress")]
        public string EmailAddress { get; set; }

        [JsonProperty(PropertyName = "policyOwner")]
        public string PolicyOwner { get; set; }

        [JsonProperty(PropertyName = "paymentDate")]
        public DateTime PaymentDate { get; set; }
        
        [JsonProperty(PropertyName = "chargedAmount")]
        public int ChargedAmount { get; set; }
        
        [JsonProperty(PropertyName = "referenceNumber")]
        public string ReferenceNumber { get; set; }
    }
}
