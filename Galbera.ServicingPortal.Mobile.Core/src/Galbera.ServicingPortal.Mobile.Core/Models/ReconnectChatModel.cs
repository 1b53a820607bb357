/*
 * Carries the participantId and chatId JSON fields, both kept as strings.
 */
using Newtonsoft.Json;

namespace Galbera.ServicingPortal.Mobile.Core.Models
{
    public class ReconnectChatModel : BaseApiResponseModel
    {
        [JsonProperty("participantId")]
        public string ParticipantId { get; set; }

        [JsonProperty("chatId")]
        public string ChatId { get; set; }
    }
}
