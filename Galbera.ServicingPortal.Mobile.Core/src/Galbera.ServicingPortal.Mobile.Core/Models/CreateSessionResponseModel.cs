/*
 * Response holding only the session key string returned by the server.
 */
using Newtonsoft.Json;

namespace Galbera.ServicingPortal.Mobile.Core.Models
{
    public class CreateSessionResponseModel : BaseApiResponseModel
    {
        [JsonProperty(PropertyName = "sessionKey")]
        public string SessionKey { get; set; }
    }
}
