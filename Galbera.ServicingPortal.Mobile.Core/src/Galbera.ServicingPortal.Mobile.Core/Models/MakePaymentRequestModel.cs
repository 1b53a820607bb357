/*
 * Request body implementing IRequestModel. With no JsonProperty attributes, its keys follow the
 * serializer's naming, and PolicySummaryId travels as a string.
 */
using Galbera.ServicingPortal.Mobile.Core.Core.APIClient.Interface;

namespace Galbera.ServicingPortal.Mobile.Core.Models
{
    public class MakePaymentRequestModel : IRequestModel
    {
        public string  PolicySummaryId { get; set; }

        
        public string  PaymentMappingId { get; set; }

        public string PolicyNumber { get; set; }

        public double Amount { get; set; }
        
        public double TotalDueAmount { get; set; }

    }
}
