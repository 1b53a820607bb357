namespace Galbera.ServicingPortal.Mobile.Core.Models.RequestModels
{
    /// <summary>
    /// There are no JsonProperty attributes, so the serialized names follow the property names
    /// unless the serializer settings change them.
    /// </summary>
    public class AchValidationRequestModel
    {
        //
        // Summary:
        //     Gets or sets the CorrelationId.
        public string CorrelationId { get; set; }
        //
        // Summary:
        //     Gets or sets the FirstName.
        public string FirstName { get; set; }
        //
        // Summary:
        //     Gets or sets the LastName.
        public string LastName { get; set; }
        //
        // Summary:
        //     Gets or sets the RoutingNumber.
        public string RoutingNumber { get; set; }
        //
        // Summary:
        //     Gets or sets the AccountNumber.
        public string AccountNumber { get; set; }
    }
}
