/*
 * Property-only data classes for tokenizing a credit card: the request carries a session id and
 * card details, and the response pairs an APStatusResponse status with a ResponseDataAutoPilot
 * payload holding the card type and token id.
 */
using System;

namespace Galbera.ServicingPortal.Mobile.Core.Models
{
    public class TokenizeCreditCardRequest
    {
        public string SessionId { get; set; }

        /// <summary>
        /// Month and year are separate ints, and nothing here checks their ranges.
        /// </summary>
        public int ExpirationMonth { get; set; }

        public int ExpirationYear { get; set; }

        public string CardNumber { get; set; }

        public string CustomerName { get; set; }

        public string HolderZip { get; set; }
    }

    public class TokenizeCreditCardResponse
    {
        public APStatusResponse Status { get; set; }
        public ResponseDataAutoPilot ResponseData { get; set; }
    }

    public class ResponseDataAutoPilot
    {
        public string CardType { get; set; }
        public string SessionId { get; set; }
        public string TokenId { get; set; }
        public DateTime TransactionDate { get; set; }
    }

    public class APStatusResponse
    {
        public bool IsSuccessful { get; set; }
        public string SessionKey { get; set; }
        public string ResponseCode { get; set; }
        public string ErrorDescription { get; set; }
    }
}
