/*
 * Card check result with an IsSuccess flag, a response message and the card type name.
 */
namespace Galbera.ServicingPortal.Mobile.Core.Models
{
    public class VerifyCreditCardResponse
    {
        public bool IsSuccess { get; set; }
        public string ResponseMessage { get; set; }
        public string TypeOfCard { get; set; }
    }

}
