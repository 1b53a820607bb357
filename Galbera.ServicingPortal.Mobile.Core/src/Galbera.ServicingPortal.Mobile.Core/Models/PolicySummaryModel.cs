/*
 * Summary of one policy read from JSON. It holds an id, start and expiry dates as DateTimeOffset,
 * the number, type, status and owner, primary and active flags, and its vehicles. Each vehicle is
 * read into a Vehicle through that type's own JSON mapping.
 */
using Galbera.ServicingPortal.Mobile.Core.Helpers.Convertors;
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Galbera.ServicingPortal.Mobile.Core.Models
{
    public class PolicySummaryModel : BaseApiResponseModel
    {
        [JsonProperty("policySummaryId")]
        public long PolicySummaryId { get; set; }

        [JsonProperty("startDate")]
        public DateTimeOffset StartDate { get; set; }

        [JsonProperty("expireDate")]
        public DateTimeOffset ExpireDate { get; set; }

        [JsonProperty("policyNumber")]
        public string PolicyNumber { get; set; }

        [JsonProperty("policyType")]
        public string PolicyType { get; set; }

        [JsonProperty("policyStatus")]
        public string PolicyStatus { get; set; }

        [JsonProperty("policyOwner")]
        public string PolicyOwner { get; set; }

        [JsonProperty("isPrimary")]
        public bool IsPrimary { get; set; }

        [JsonProperty("isActive")]
        public bool IsActive { get; set; }

        /// <summary>
        /// Null when the JSON omits vehicles; an empty array gives an empty list.
        /// </summary>
        [JsonProperty("vehicles")]
        public List<Vehicle> Vehicles { get; set; }
    }
}
