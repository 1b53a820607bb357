/*
 * One vehicle on a policy, read from JSON. It holds policy and category ids, a mapping Guid, make,
 * model, state, VIN fields, year, ownership, title owner, additional interest, finance company and
 * coverages. The coverages key is "Coverages" with a capital C. Newtonsoft tries an exact match
 * and then a case-insensitive one, so either spelling maps.
 */
using Galbera.ServicingPortal.Mobile.Core.Helpers.Convertors;
using System;
using Newtonsoft.Json;

namespace Galbera.ServicingPortal.Mobile.Core.Models
{
    public class Vehicle : BaseApiResponseModel
    {
        [JsonProperty("policySummaryId")]
        public long PolicySummaryId { get; set; }

        [JsonProperty("categoryId")]
        public long CategoryId { get; set; }

        [JsonProperty("nextLevelMappingId")]
        public Guid NextLevelMappingId { get; set; }

        [JsonProperty("make")]
        public string Make { get; set; }

        [JsonProperty("model")]
        public string Model { get; set; }

        [JsonProperty("state")]
        public string State { get; set; }

        [JsonProperty("vin")]
        public string Vin { get; set; }

        [JsonProperty("vinIdCard")]
        public string VinIdCard { get; set; }

        /// <summary>
        /// Year is numeric, and a missing key leaves 0.
        /// </summary>
        [JsonProperty("year")]
        public long Year { get; set; }
        
        [JsonProperty("ownerShipType")]
        public string OwnerShipType { get; set; }

        [JsonProperty("titleOwnerName")]
        public string TitleOwnerName { get; set; }

        [JsonProperty("additionalInterest")]
        public String AdditionalInterest { get; set; }

        [JsonProperty("financeCompany")]
        public String FinanceCompany { get; set; }

        /// <summary>
        /// Gets or sets the Coverage.
        /// </summary>
        [JsonProperty("Coverages")]
        public Coverage Coverages { get; set; }
    }
}
