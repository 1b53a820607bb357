/*
 * A policy address read from JSON by camelCase keys, carrying its policy, category and mapping ids
 * and the street, city, state and postal code. FullAddress joins these parts into one display
 * line.
 */
using Newtonsoft.Json;
using Galbera.ServicingPortal.Mobile.Core.Helpers.Convertors;
using System;

namespace Galbera.ServicingPortal.Mobile.Core.Models
{
    public class Address : BaseModel
    {
        [JsonProperty("policySummaryId")]
        public long PolicySummaryId { get; set; }

        [JsonProperty("categoryId")]
        public long CategoryId { get; set; }

        [JsonProperty("nextLevelMappingId")]
        public Guid NextLevelMappingId { get; set; }

        [JsonProperty("addressLine1")]
        public string AddressLine1 { get; set; }

        [JsonProperty("addressLine2")]
        public string AddressLine2 { get; set; }

        [JsonProperty("city")]
        public string City { get; set; }

        [JsonProperty("postalCode")]
        public string PostalCode { get; set; }

        [JsonProperty("state")]
        public string State { get; set; }

        public string FullAddress
        {
            get
            {
                var line1 = string.IsNullOrWhiteSpace(AddressLine1) ? string.Empty : AddressLine1 + ", ";
                var line2 = string.IsNullOrWhiteSpace(AddressLine2) ? string.Empty : AddressLine2 + ", ";
                var city = string.IsNullOrWhiteSpace(City) ? string.Empty : City + ", ";
                var state = string.IsNullOrWhiteSpace(State) ? string.Empty : State + ", ";
                var zip = string.IsNullOrWhiteSpace(PostalCode) ? string.Empty : PostalCode + "";

                return line1 + line2 + city + state + zip;
            }
        }
    }
}
