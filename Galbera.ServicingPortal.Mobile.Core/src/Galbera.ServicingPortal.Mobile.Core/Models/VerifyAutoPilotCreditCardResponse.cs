/*
 * Verification outcome: a success flag, the card type name and an error text.
 */
namespace Galbera.ServicingPortal.Mobile.Core.Models
{
    public class VerifyAutoPilotCreditCardResponse
    {
        public bool IsSuccessful { get; set; }
        public string TypeOfCard { get; set; }
        public string Error { get; set; }
    }
}
