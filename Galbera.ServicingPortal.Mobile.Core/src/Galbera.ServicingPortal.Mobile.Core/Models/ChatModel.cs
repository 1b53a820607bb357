/*
 * Chat reply holding a type tag, participant and chat ids, and a suggested poll wait, read from
 * the same keys ChatMessagesModel uses.
 */
using System;
using Newtonsoft.Json;

namespace Galbera.ServicingPortal.Mobile.Core.Models
{
    public class ChatModel : BaseApiResponseModel
    {
        [JsonProperty(PropertyName = "__type")]
        public string Type { get; set; }
        
        [JsonProperty(PropertyName = "pollWaitSuggestion")]
        public long PollWaitSuggestion { get; set; }
        
        [JsonProperty(PropertyName = "participantId")]
        public string ParticipantId { get; set; }
        
        [JsonProperty(PropertyName = "chatId")]
        public string ChatId { get; set; }
    }
}
