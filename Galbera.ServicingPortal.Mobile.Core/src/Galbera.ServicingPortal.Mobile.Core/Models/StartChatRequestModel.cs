/*
 * Chat start data with participant name, target name and target type under camelCase JSON keys; it
 * derives from BaseApiResponseModel.
 */
using Newtonsoft.Json;

namespace Galbera.ServicingPortal.Mobile.Core.Models
{
    public class StartChatRequestModel : BaseApiResponseModel
    {
        [JsonProperty("participantName")]
        public string ParticipantName { get; set; }

        [JsonProperty("targetName")]
        public string TargetName { get; set; }
        
        [JsonProperty("targetType")]
        public string TargetType { get; set; }
    }
}
