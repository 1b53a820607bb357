/*
 * A tokenize reply: a Status with a success flag, error text and code, and a ResponseData with
 * card details, token id and last four digits. Unlike TokenizeCreditCardResponse, the zip and
 * transaction date are strings here.
 */
namespace Galbera.ServicingPortal.Mobile.Core.Models
{   
    public class TokenizeResponse
    {
        public Status Status { get; set; }
        public ResponseData ResponseData { get; set; }
    }

    public class Status
    {
        public bool IsSuccessful { get; set; }
        public string ErrorDescription { get; set; }
        public string ResponseCode { get; set; }
    }


    public class ResponseData
    {
        public string CardType { get; set; }
        public int CardExpirationMonth { get; set; }
        public int CardExpirationYear { get; set; }
        public string CustomerName { get; set; }
        public string HolderZip { get; set; }
        public string SessionId { get; set; }
        public string TokenId { get; set; }
        public string LastFourDigits { get; set; }
        public string TransactionDate { get; set; }
    }
}
