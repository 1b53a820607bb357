/*
 * Internal holder for a linked policy that matches PolicyLinkData, except that Uuid is a Guid and
 * the vehicle text is named VehicleInfo.
 */
using System;

namespace Galbera.ServicingPortal.Mobile.Core.Models
{
    internal class PolicyLinkResult
    {
        public Guid Uuid { get; set; }
        public string PolicySource { get; set; }
        public string PolicyKey { get; set; }
        public string PolicyNumber { get; set; }
        public string VehicleInfo { get; set; }
        public string PolicyStatus { get; set; }
        public string PolicyHeader { get; set; }
        public int SortOrder { get; set; }
        public DateTime EffectiveDate { get; set; }
    }
}
