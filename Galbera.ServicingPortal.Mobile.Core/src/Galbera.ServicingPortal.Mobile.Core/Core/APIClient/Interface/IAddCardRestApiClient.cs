/*
 * Card endpoints: VerifyCreditCardNumber checks a card number within a session, and
 * SaveTokenizeCreditCard sends a tokenize request. Both take the source system and target URL on
 * each call.
 */
using Galbera.ServicingPortal.Mobile.Core.Models;
using System.Threading.Tasks;
using System.Threading;

namespace Galbera.ServicingPortal.Mobile.Core.Core.APIClient.Interface
{
    public interface IAddCardRestApiClient
    {
        Task<VerifyCreditCardResponse> VerifyCreditCardNumber(string sourceSystem, string url, string sessionId, string creditCardNumber, CancellationToken token);

        Task<TokenizeResponse> SaveTokenizeCreditCard(string sourceSystem, string url, TokenizeCreditCardRequest tokenizeCreditCardRequest, CancellationToken token);
    }
}
