/*
 * Bindable chat message body with its content type, read from the message and contentType keys.
 */
using Newtonsoft.Json;

namespace Galbera.ServicingPortal.Mobile.Core.Models
{
    public class MessageModel : BaseModel
    {
        [JsonProperty(PropertyName = "message")]
        public string Message { get; set; }
        
        [JsonProperty(PropertyName = "contentType")]
        public string ContentType { get; set; }
    }
}
