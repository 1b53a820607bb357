/*
 * Verifies a card number and saves a tokenized card against one of two back-end source systems,
 * converting each system's reply into one shared result type. Both public methods branch on the
 * sourceSystem string, add a fixed segment ("verify" or "tokenize") to the given base URL, and
 * send the body through PostAsync. PostAsync posts JSON, logs the raw reply, throws on a
 * non-success status and otherwise deserializes it. An unrecognised source system never causes a
 * network call.
 */
using System;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Galbera.ServicingPortal.Mobile.Core.Core.APIClient.Interface;
using Galbera.ServicingPortal.Mobile.Core.Core.Loggers;
using Galbera.ServicingPortal.Mobile.Core.Helpers;
using Galbera.ServicingPortal.Mobile.Core.Models;

namespace Galbera.ServicingPortal.Mobile.Core.Core.APIClient
{
    public class AddCardRestApiClient : IAddCardRestApiClient
    {
        private readonly ILogger _logger;
        private readonly IHttpClientProvider _httpClientProvider;

        public AddCardRestApiClient(ILogger logger, IHttpClientProvider httpClientProvider)
        {
            _logger = logger;
            _httpClientProvider = httpClientProvider;
        }

        public async Task<VerifyCreditCardResponse> VerifyCreditCardNumber(string sourceSystem, string url, string sessionId, string creditCardNumber, CancellationToken token)
        {
            // The same anonymous body is posted to both supported systems; only the parsing of the
            // reply differs.
            var request = new { sessionId, creditCardNumber };
            switch (sourceSystem)
            {
                case "PolicyCenter":
                    // Success requires ResponseCode to be exactly "00". A CreditCardType of 2
                    // gives "Debit" and any other value gives "Credit". A null reply therefore
                    // also reports "Credit", with IsSuccess false.
                    var guideWireResponse = await PostAsync<GuideWireVerifyCreditCardResponse>(UriHelper.CombineUri(url, "verify"), request, token);
                    return new VerifyCreditCardResponse
                    {
                        IsSuccess = guideWireResponse?.ResponseCode == "00",
                        ResponseMessage = guideWireResponse?.ResponseMessage,
                        TypeOfCard = guideWireResponse?.CreditCardType == 2 ? "Debit" : "Credit"
                    };
                case "AutoPilot":
                    // Unlike the PolicyCenter branch, TypeOfCard is passed through as is, so it
                    // may be null; a null reply gives IsSuccess false.
                    var autoPilotResponse = await PostAsync<VerifyAutoPilotCreditCardResponse>(UriHelper.CombineUri(url, "verify"), request, token);
                    return new VerifyCreditCardResponse
                    {
                        IsSuccess = autoPilotResponse?.IsSuccessful ?? false,
                        ResponseMessage = autoPilotResponse?.Error,
                        TypeOfCard = autoPilotResponse?.TypeOfCard
                    };
                default:
                    return new VerifyCreditCardResponse { IsSuccess = false, ResponseMessage = $"Cards can not be added for {sourceSystem} policies" };
            }
        }

        public async Task<TokenizeResponse> SaveTokenizeCreditCard(string sourceSystem, string url, TokenizeCreditCardRequest tokenizeCreditCardRequest, CancellationToken token)
        {
            switch (sourceSystem)
            {
                case "PolicyCenter":
                    // This system already answers in the TokenizeResponse shape, so its reply is
                    // returned as deserialized.
                    return await PostAsync<TokenizeResponse>(UriHelper.CombineUri(url, "tokenize"), tokenizeCreditCardRequest, token);
                case "AutoPilot":
                    // The result combines the status, token and session from the reply with card
                    // details copied from the request, which the reply does not supply here.
                    var response = await PostAsync<TokenizeCreditCardResponse>(UriHelper.CombineUri(url, "tokenize"), tokenizeCreditCardRequest, token);
                    // Treating a null number as empty keeps the Substring below in range. For
                    // example, "4111111111111111" (16 chars) starts at 12 and gives "1111", while
                    // "12" starts at Max(0, -2) = 0 and gives "12".
                    var cardNumber = tokenizeCreditCardRequest.CardNumber ?? string.Empty;
                    return new TokenizeResponse
                    {
                        Status = new Status
                        {
                            IsSuccessful = response?.Status?.IsSuccessful ?? false,
                            ErrorDescription = response?.Status?.ErrorDescription,
                            ResponseCode = response?.Status?.ResponseCode
                        },
                        ResponseData = new ResponseData
                        {
                            CardType = response?.ResponseData?.CardType,
                            CardExpirationMonth = tokenizeCreditCardRequest.ExpirationMonth,
                            CardExpirationYear = tokenizeCreditCardRequest.ExpirationYear,
                            CustomerName = tokenizeCreditCardRequest.CustomerName,
                            HolderZip = tokenizeCreditCardRequest.HolderZip,
                            SessionId = response?.ResponseData?.SessionId,
                            TokenId = response?.ResponseData?.TokenId,
                            LastFourDigits = cardNumber.Substring(Math.Max(0, cardNumber.Length - 4)),
                            TransactionDate = response?.ResponseData?.TransactionDate.ToString("o")
                        }
                    };
                default:
                    // Callers get null here, not a failed TokenizeResponse.
                    return null;
            }
        }

        /// <summary>
        /// Every failure, including cancellation and the status error below, is logged once and
        /// rethrown with its original stack trace.
        /// </summary>
        private async Task<TResponse> PostAsync<TResponse>(string url, object requestModel, CancellationToken token)
        {
            try
            {
                // The client is disposed when each call ends.
                using (var client = _httpClientProvider.GetClient())
                {
                    var content = new StringContent(JsonConvert.SerializeObject(requestModel), Encoding.UTF8, "application/json");
                    var response = await client.PostAsync(url, content, token).ConfigureAwait(false);
                    var serializedResponse = await response.Content.ReadAsStringAsync();
                    // The body is logged before the status check, so error replies are recorded
                    // too.
                    _logger.Log(serializedResponse);
                    if (!response.IsSuccessStatusCode)
                    {
                        // On a non-success status the body is not deserialized; the caller gets an
                        // exception carrying a message meant for the user.
                        throw new HttpRequestException(response.StatusCode, "We're sorry, there seems to have been an error. Please try again.");
                    }
                    return JsonConvert.DeserializeObject<TResponse>(serializedResponse);
                }
            }
            catch (Exception ex)
            {
                _logger.LogException(ex);
                throw;
            }
        }
    }
}
