/*
 * Request body for the chat-availability call, where the JsonProperty attributes fix the JSON
 * names to camelCase policyNumber and quoteNumber whatever the C# property names are.
 */
using Newtonsoft.Json;
using Galbera.ServicingPortal.Mobile.Core.Core.APIClient.Interface;

namespace Galbera.ServicingPortal.Mobile.Core.Models.RequestModels
{
    public class ChatRequestModel : IRequestModel
    {
        #region Public Properties
        [JsonProperty("policyNumber")]
        public string PolicyNumber { get; set; }
        [JsonProperty("quoteNumber")]
        public string QuoteNumber { get; set; }
        #endregion
    }
}
