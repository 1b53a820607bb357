using Galbera.ServicingPortal.Mobile.Core.Core.APIClient.Interface;

namespace Galbera.ServicingPortal.Mobile.Core.Models.RequestModels
{
    /// <summary>
    /// No JsonProperty attributes, so wire names come from these property names and the API
    /// client's serializer settings. A rename here changes the request body.
    /// </summary>
    public class AddCheckingAccountRequestModel : IRequestModel
    {
        //
        // Summary:
        //     Gets or sets the PolicySummaryId.
        public long PolicySummaryId { get; set; }
        //
        // Summary:
        //     Gets or sets the Name.
        public string Name { get; set; }
        //
        // Summary:
        //     Gets or sets the AccountNumber.
        public string AccountNumber { get; set; }
        //
        // Summary:
        //     Gets or sets the RoutingNumber.
        public string RoutingNumber { get; set; }
        //
        // Summary:
        //     Gets or sets the IsSavedForFutureReference.
        public bool IsSavedForFutureReference { get; set; }
    }
}
