/*
 * Wrapper around the coverages list; a missing coverages key leaves Coverages null.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Galbera.ServicingPortal.Mobile.Core.Models
{
    public class PolicyAndVehicleCoverageModel
    {
        [JsonProperty(PropertyName = "coverages")]
        public List<Coverage> Coverages { get; set; }
    }
}
