/*
 * Plain payload pairing a policy number with an integer type code under the keys policyNumber and
 * type.
 */
using System;
using Newtonsoft.Json;

namespace Galbera.ServicingPortal.Mobile.Core.Models
{
    public class CustomerCommunicationPublishModel
    {
        [JsonProperty(PropertyName = "policyNumber")]
        public string PolicyNumber { get; set; }

        [JsonProperty(PropertyName = "type")]
        public int Type { get; set; }
    }
}
