using Newtonsoft.Json;
using Galbera.ServicingPortal.Mobile.Core.Enums;
using Galbera.ServicingPortal.Mobile.Core.Helpers.Convertors;
using System;

namespace Galbera.ServicingPortal.Mobile.Core.Models
{
    /// <summary>
    /// One driver on a policy. Name is title-cased while it is read from JSON, and DateOfBirth is
    /// kept as the raw string without parsing.
    /// </summary>
    public class DriverDetail : BaseApiResponseModel
    {
        [JsonProperty("policySummaryId")]
        public long PolicySummaryId { get; set; }

        [JsonProperty("categoryId")]
        public long CategoryId { get; set; }

        /// <summary>
        /// Defaults to Guid.Empty when the JSON omits it.
        /// </summary>
        [JsonProperty("nextLevelMappingId")]
        public Guid NextLevelMappingId { get; set; }

        /// <summary>
        /// Gets or sets the Name.
        /// </summary>
        [JsonProperty("name")]
        [JsonConverter(typeof(JsonStringTitleCaseConvertor))]
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets the DriverStatus.
        /// </summary>
        [JsonProperty("driverStatus")]
        public string DriverStatus { get; set; }

        /// <summary>
        /// Gets or sets the SocialSecurityNumber.
        /// </summary>
        [JsonProperty("socialSecurityNumber")]
        public string SocialSecurityNumber { get; set; }

        /// <summary>
        /// Gets or sets the MaritalStatus.
        /// </summary>
        [JsonProperty("maritalStatus")]
        public string MaritalStatus { get; set; }

        /// <summary>
        /// Gets or sets the Gender.
        /// </summary>
        [JsonProperty("gender")]
        public string Gender { get; set; }

        /// <summary>
        /// Gets or sets the DOB.
        /// </summary>
        [JsonProperty("dateOfBirth")]
        public string DateOfBirth { get; set; }

        /// <summary>
        /// Gets or sets the LicenseNumber.
        /// </summary>
        [JsonProperty("licenseNumber")]
        public string LicenseNumber { get; set; }

        /// <summary>
        /// Gets or sets the Type.
        /// </summary>
        [JsonProperty("type")]
        public string Type { get; set; }

        /// <summary>
        /// The match is exact and case-sensitive. Any other value, including null or
        /// "excludeddriver", falls back to InsuredDriver, so an unrecognised type is never shown as
        /// excluded.
        /// </summary>
        public DriverType DriverType
        {
            get
            {
                switch (Type)
                {
                    case "InsuredDriver":
                        return DriverType.InsuredDriver;
                    case "ExcludedDriver":
                        return DriverType.ExcludedDriver;
                    default:
                        return DriverType.InsuredDriver;
                }
            }
        }

    }
}
