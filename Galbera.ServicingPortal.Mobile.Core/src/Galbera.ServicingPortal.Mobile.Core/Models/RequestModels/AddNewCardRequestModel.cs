using Galbera.ServicingPortal.Mobile.Core.Core.APIClient.Interface;

namespace Galbera.ServicingPortal.Mobile.Core.Models.RequestModels
{
    /// <summary>
    /// Serialized by property name, so renames change the request body. ExpiryMonth and ExpiryYear
    /// are plain ints with no range check here. TransactionDate is a string, so its format is
    /// whatever the caller writes. The card number and token are held as plain strings.
    /// </summary>
    public class AddNewCardRequestModel : IRequestModel
    {
        //
        // Summary:
        //     Gets or sets the PolicySummaryId.
        public long PolicySummaryId { get; set; }
        //
        // Summary:
        //     Gets or sets the CardNumber.
        public string CardNumber { get; set; }
        //
        // Summary:
        //     Gets or sets the ExpiryMonth.
        public int ExpiryMonth { get; set; }
        //
        // Summary:
        //     Gets or sets the ExpiryYear.
        public int ExpiryYear { get; set; }
        //
        // Summary:
        //     Gets or sets the CardHolderName.
        public string CardHolderName { get; set; }
        //
        // Summary:
        //     Gets or sets the ZipCode.
        public string ZipCode { get; set; }
        //
        // Summary:
        //     Gets or sets the IsSavedForFutureReference.
        public bool IsSavedForFutureReference { get; set; }
        //
        // Summary:
        //     Gets or sets the PaymentCardType.
        public string PaymentCardType { get; set; }
        //
        // Summary:
        //     Gets or sets the PaymentCardUse.
        public string PaymentCardUse { get; set; }
        //
        // Summary:
        //     Gets or sets the SessionId.
        public string SessionId { get; set; }
        //
        // Summary:
        //     Gets or sets the TransactionDate.
        public string TransactionDate { get; set; }
        //
        // Summary:
        //     Gets or sets the Token.
        public string Token { get; set; }
    }
}
