/*
 * Reads meta as a string and both result and statusCode as booleans. This differs from
 * SAResponseModel, whose meta is an object and statusCode an int.
 */
using Newtonsoft.Json;

namespace Galbera.ServicingPortal.Mobile.Core.Models
{
    public class UserMigrationStatusModel : BaseApiResponseModel
    {
        [JsonProperty("meta")]
        public string Meta { get; set; }

        [JsonProperty("result")]
        public bool Result { get; set; }

        [JsonProperty("statusCode")]
        public bool StatusCode { get; set; }
    }
}
