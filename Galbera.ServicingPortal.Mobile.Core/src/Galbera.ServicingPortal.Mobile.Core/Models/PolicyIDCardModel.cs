/*
 * ID card data read from JSON by camelCase keys. It holds card and policy identifiers, the naic
 * value, policy type and dates, the insured name, vehicle description and VIN, and lists of
 * additional insured and excluded driver names.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace Galbera.ServicingPortal.Mobile.Core.Models
{
    public class PolicyIDCardModel : BaseModel
    {
        [JsonProperty("cardId")]
        public string CardId { get; set; }

        [JsonProperty("title")]
        public string Title { get; set; }

        [JsonProperty("naic")]
        public string Naic { get; set; }

        [JsonProperty("policyNumber")]
        public string PolicyNumber { get; set; }

        [JsonProperty("policyType")]
        public string PolicyType { get; set; }

        /// <summary>
        /// This is a non-nullable DateTime, so a missing key leaves DateTime.MinValue.
        /// </summary>
        [JsonProperty("policyEffectiveDateTime")]
        public DateTime PolicyEffectiveDateTime { get; set; }

        [JsonProperty("policyExpirationDateTime")]
        public DateTime PolicyExpirationDateTime { get; set; }

        [JsonProperty("nameInsured")]
        public string NameInsured { get; set; }

        [JsonProperty("yearMakeModel")]
        public string YearMakeModel { get; set; }

        [JsonProperty("vin")]
        public string Vin { get; set; }

        /// <summary>
        /// Both lists stay null when their key is absent, so check them before enumerating.
        /// </summary>
        [JsonProperty("additionalInsured")]
        public IList<string> AdditionalInsured { get; set; }

        [JsonProperty("excludedDrivers")]
        public IList<string> ExcludedDrivers { get; set; }
    }
}
