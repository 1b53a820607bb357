/*
 * Polling response for chat: a batch of messages plus a server-suggested wait before the next
 * poll. Each Message exposes its payload through the nullable Value struct. RealValue returns only
 * the string form, so it gives null when Value is absent or was built from a bool.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Galbera.ServicingPortal.Mobile.Core.Models
{
    public class ChatMessagesModel : BaseApiResponseModel
    {
        [JsonProperty(PropertyName = "messages")]
        public List<Message> MessageList { get; set; }

        [JsonProperty(PropertyName = "pollWaitSuggestion")]
        public long PollWaitSuggestion { get; set; }
    }

    public class Message : BaseApiResponseModel
    {
        /// <summary>
        /// Read from the "__type" key, the same key ChatModel uses for its Type.
        /// </summary>
        [JsonProperty(PropertyName = "__type")]
        public string Type { get; set; }

        [JsonProperty(PropertyName = "displayName")]
        public string DisplayName { get; set; }

        [JsonProperty(PropertyName = "participantId")]
        public string ParticipantId { get; set; }

        [JsonProperty(PropertyName = "timestamp")]
        public DateTimeOffset Timestamp { get; set; }

        [JsonProperty(PropertyName = "sequenceNumber")]
        public long SequenceNumber { get; set; }

        [JsonProperty(PropertyName = "state")]
        public long? State { get; set; }

        [JsonProperty(PropertyName = "participantType")]
        public string ParticipantType { get; set; }

        [JsonProperty(PropertyName = "value")]
        public Value? Value { get; set; }
        
        [JsonProperty(PropertyName = "contentType")]
        public string ContentType { get; set; }

        public string RealValue => Value?.String;
        
    }

    /// <summary>
    /// Holds either a string or a bool; each implicit conversion fills exactly one side and leaves
    /// the other unset. The bool part is private, so outside code can observe only String.
    /// </summary>
    public struct Value
    {
        public string String { get; set; }
        private bool? Bool;

        public static implicit operator Value(bool Bool)
        {
            return new Value { Bool = Bool };
        }

        public static implicit operator Value(string String)
        {
            return new Value { String = String };
        }
    }
}
