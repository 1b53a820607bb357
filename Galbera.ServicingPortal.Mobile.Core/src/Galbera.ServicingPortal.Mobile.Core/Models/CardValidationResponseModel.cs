/*
 * Card validation result; ValidationMessage is typed object, so a string, an object or null all
 * deserialize into it.
 */
using Newtonsoft.Json;

namespace Galbera.ServicingPortal.Mobile.Core.Models
{
    public class CardValidationResponseModel : BaseApiResponseModel
    {
        [JsonProperty(PropertyName = "isValid")]
        public bool IsValid { get; set; }

        [JsonProperty(PropertyName = "validationMessage")]
        public object ValidationMessage { get; set; }

    }
}
