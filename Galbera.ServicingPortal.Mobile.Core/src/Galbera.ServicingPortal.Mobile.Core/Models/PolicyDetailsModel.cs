/*
 * Policy details response: identity, effective and expiration dates, status, drivers, vehicles and
 * a nested ContactDetail with mailing and garaging addresses. Like BillingDetail and
 * PolicyCoverage, ContactDetail repeats the policySummaryId, categoryId and nextLevelMappingId
 * keys. Lists and nested objects stay null when their keys are absent from the JSON, so readers
 * must check them before walking into them.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Galbera.ServicingPortal.Mobile.Core.Models
{
    public class PolicyDetailsModel:BaseApiResponseModel
    {
        [JsonProperty(PropertyName = "policySummaryId")]
        public long PolicySummaryId { get; set; }
        
        [JsonProperty(PropertyName = "driverDetails")]
        public List<DriverDetail> DriverDetails { get; set; }
        
        [JsonProperty(PropertyName = "vehicles")]
        public List<Vehicle> Vehicles { get; set; }
        
        [JsonProperty(PropertyName = "effectiveDate")]
        public DateTimeOffset EffectiveDate { get; set; }
        
        [JsonProperty(PropertyName = "expirationDate")]
        public DateTimeOffset ExpirationDate { get; set; }
        
        [JsonProperty(PropertyName = "policyNumber")]
        public string PolicyNumber { get; set; }
        
        /// <summary>
        /// Status arrives as free text; nothing here maps it to an enum, unlike
        /// PaymentStatusResponseModel.
        /// </summary>
        [JsonProperty(PropertyName = "status")]
        public string Status { get; set; }
        
        [JsonProperty(PropertyName = "contactDetail")]
        public ContactDetail ContactDetail { get; set; }
        
        [JsonProperty(PropertyName = "policySourceSystem")]
        public string PolicySourceSystem { get; set; }
    }

    /// <summary>
    /// Has a bindable base, but every property is a plain auto-property, so changes after
    /// deserialization raise no notifications.
    /// </summary>
    public class ContactDetail : BaseModel
    {
        [JsonProperty(PropertyName = "mailingAddress")]
        public Address MailingAddress { get; set; }
        
        [JsonProperty(PropertyName = "garagingAddress")]
        public Address GaragingAddress { get; set; }
        
        [JsonProperty(PropertyName = "primaryPhone")]
        public string PrimaryPhone { get; set; }
        
        [JsonProperty(PropertyName = "emailAddress")]
        public string EmailAddress { get; set; }
        
        [JsonProperty(PropertyName = "policySummaryId")]
        public long PolicySummaryId { get; set; }
        
        [JsonProperty(PropertyName = "categoryId")]
        public long CategoryId { get; set; }
        
        [JsonProperty(PropertyName = "nextLevelMappingId")]
        public Guid NextLevelMappingId { get; set; }
    }
}
