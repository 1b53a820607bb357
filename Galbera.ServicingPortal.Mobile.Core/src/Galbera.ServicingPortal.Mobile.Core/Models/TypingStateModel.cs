/*
 * Maps the typingIndicator JSON flag, which is false when the key is absent.
 */
using Newtonsoft.Json;

namespace Galbera.ServicingPortal.Mobile.Core.Models
{
    public class TypingStateModel
    {
        [JsonProperty("typingIndicator")]
        public bool TypingIndicator { get; set; }
    }
}
