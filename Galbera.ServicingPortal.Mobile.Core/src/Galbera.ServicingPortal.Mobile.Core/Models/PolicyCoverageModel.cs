/*
 * Coverage response pairing policy-level coverage values with a vehicle list. Several keys here
 * are PascalCase, unlike the camelCase used elsewhere. Newtonsoft falls back to a case-insensitive
 * match when reading, but serialization writes the attribute casing exactly.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Galbera.ServicingPortal.Mobile.Core.Models
{
    public class PolicyCoverageModel:BaseApiResponseModel
    {
        
        [JsonProperty(PropertyName = "PolicyCoverage")]
        public PolicyCoverage PolicyCoverage { get; set; }
        
        /// <summary>
        /// The JSON key is VehiclesDetail, not vehicles as in PolicyDetailsModel.
        /// </summary>
        [JsonProperty(PropertyName = "VehiclesDetail")]
        public List<Vehicle> Vehicles { get; set; }
    }

    public class PolicyCoverage : BaseModel
    {
        [JsonProperty(PropertyName = "PolicySummaryId")]
        public long PolicySummaryId { get; set; }
        
        [JsonProperty(PropertyName = "CategoryId")]
        public long CategoryId { get; set; }
        
        [JsonProperty(PropertyName = "NextLevelMappingId")]
        public Guid NextLevelMappingId { get; set; }
        
        /// <summary>
        /// Coverage values are kept as the server's strings, not parsed amounts.
        /// </summary>
        [JsonProperty(PropertyName = "bodilyInjuryPropertyDamage")]
        public string BodilyInjuryPropertyDamage { get; set; }
        
        [JsonProperty(PropertyName = "excessMedicalPayment")]
        public string ExcessMedicalPayment { get; set; }
        
        [JsonProperty(PropertyName = "uninsurdMotoristsBodilyInjury")]
        public string UninsurdMotoristsBodilyInjury { get; set; }
        
        [JsonProperty(PropertyName = "accidentalDeathBenefit")]
        public string AccidentalDeathBenefit { get; set; }

        [JsonProperty(PropertyName = "roadsideAssistance")]
        public string RoadsideAssistance { get; set; }
    }
}
