/*
 * Account validation result; with no JsonProperty attributes, its JSON keys match these property
 * names as written.
 */
namespace Galbera.ServicingPortal.Mobile.Core.Models
{
    public class AchValidationModel
    {
        public bool isValidAccount { get; set; }
        public string agentMessage { get; set; }
        public string customerMessage { get; set; }
    }
}
