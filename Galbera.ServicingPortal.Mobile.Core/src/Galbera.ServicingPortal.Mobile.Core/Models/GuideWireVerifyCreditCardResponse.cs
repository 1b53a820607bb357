/*
 * Holds a card check reply: a session id, a response code and message, and the card type as an
 * int.
 */
namespace Galbera.ServicingPortal.Mobile.Core.Models
{    
    public class GuideWireVerifyCreditCardResponse
    {
        public string SessionId { get; set; }
        public string ResponseCode { get; set; }
        public string ResponseMessage { get; set; }
        public int CreditCardType { get; set; }
    }    
}
