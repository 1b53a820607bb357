/*
 * One coverage entry read from snake_case keys; every value, including the display text and VIN,
 * is kept as the server's string.
 */
using Newtonsoft.Json;

namespace Galbera.ServicingPortal.Mobile.Core.Models
{
    public class Coverage : BaseModel
    {
        [JsonProperty(PropertyName = "cov_type_cd")]
        public string CovTypeCd { get; set; }

        [JsonProperty(PropertyName = "cov_name")]
        public string CovName { get; set; }

        [JsonProperty(PropertyName = "cov_display_value")]
        public string CovDisplayValue { get; set; }

        [JsonProperty(PropertyName = "vin_no")]
        public string VinNo { get; set; }
    }
}
