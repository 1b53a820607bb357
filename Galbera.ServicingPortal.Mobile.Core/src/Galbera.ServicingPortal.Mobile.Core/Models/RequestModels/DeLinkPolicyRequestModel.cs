/*
 * Request body carrying one policy number under the JSON key policyNumber, marked as an
 * IRequestModel.
 */
using Newtonsoft.Json;
using Galbera.ServicingPortal.Mobile.Core.Core.APIClient.Interface;

namespace Galbera.ServicingPortal.Mobile.Core.Models.RequestModels
{
    public class DeLinkPolicyRequestModel : IRequestModel
    {
        /// <summary>
        /// Gets or sets the PolicyNumber.
        /// </summary>
        [JsonProperty("policyNumber")]
        public string PolicyNumber { get; set; }
    }
}
