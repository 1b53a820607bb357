/*
 * Wraps the billing and payment endpoints of the portal API. Most methods build a URL from BaseUrl
 * with UriHelper.CombineUri, call the shared REST client with the session access token, and return
 * the Result of the SAResponseModel envelope; on failure they log and rethrow.
 * GetPolicyBillingDetailsAsync also stores the billing home data as the session UserProfile, and
 * InitiatePaymentAsync later reads the total due amount from that profile, so the billing call
 * must run before a payment is started. The payment-methods and history calls turn a 404 into an
 * empty list. AchValidation alone posts synchronously through its own HttpClient and returns null
 * instead of throwing.
 */
using System.Globalization;
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using MvvmHelpers;
using Newtonsoft.Json;
using Prism.Events;
using Prism.Ioc;
using Galbera.ServicingPortal.Mobile.Core.Core.APIClient;
using Galbera.ServicingPortal.Mobile.Core.Core.APIClient.Interface;
using Galbera.ServicingPortal.Mobile.Core.Core.Events;
using Galbera.ServicingPortal.Mobile.Core.Core.Loggers;
using Galbera.ServicingPortal.Mobile.Core.Helpers;
using Galbera.ServicingPortal.Mobile.Core.Models;
using Galbera.ServicingPortal.Mobile.Core.Models.RequestModels;
using Galbera.ServicingPortal.Mobile.Core.Services.Authentication;
using Galbera.ServicingPortal.Mobile.Core.Services.Base;
using HttpRequestException = Galbera.ServicingPortal.Mobile.Core.Core.APIClient.HttpRequestException;

namespace Galbera.ServicingPortal.Mobile.Core.Services.BillingPayment
{
    public class BillingPaymentService : BaseRestApiService, IBillingPaymentService
    {
        public BillingPaymentService(IRestApiClient restAPIClient, ILogger logger, ISessionStore sessionStore) : base(restAPIClient, logger, sessionStore)
        {
        }

        public async Task<BillingHomeModel> GetPolicyBillingDetailsAsync(CancellationToken token)
        {
            var url = UriHelper.CombineUri(BaseUrl, "policy", "home");
            _logger.Log($"Fetching data form url: {url}");

            try
            {
                var data = await _restAPIClient.GetAsync<SAResponseModel<BillingHomeModel>>(url, AccessToken, false, true, token);
                _logger.Log($"Billing Home details fetched succcesfully: {data}");
                // Overwrites the session profile with the fetched data, or with null when the
                // response or its Result is null. InitiatePaymentAsync reads the due amount from
                // this profile.
                cab.UserProfile = data?.Result;
                // When the server flags the app as unsupported, this publishes CAUserSignedInEvent
                // through the application container's event aggregator. The data is still stored
                // and returned below.
                if (cab.UserProfile != null && !cab.UserProfile.IsAppSupported)
                {
                    ((Prism.DryIoc.PrismApplication)Xamarin.Forms.Application.Current).Container.Resolve<IEventAggregator>().GetEvent<CAUserSignedInEvent>().Publish();
                }
                return data?.Result;
            }
            catch (Exception ex)
            {               
                _logger.LogException(ex);
                // A bare throw keeps the original stack trace after logging, so callers receive
                // the same exception.
                throw;
            }
        }

        public async Task<BillingConvenienceFeesModel> GetConvenienceFeesDetails(string policySourceSystem, CancellationToken token)
        {
            // policySourceSystem is a path segment, so the fee lookup is made per source system
            // rather than per policy.
            var url = UriHelper.CombineUri(BaseUrl, "payment", policySourceSystem, "conveniencefee");
            _logger.Log($"Fetching data form url: {url}");

            try
            {
                var data = await _restAPIClient.GetAsync<SAResponseModel<BillingConvenienceFeesModel>>(url, AccessToken, false, true, token);
                _logger.Log($"Billing Home details fetched succcesfully: {data}");
                return data?.Result;
            }
            catch (Exception ex)
            {               
                _logger.LogException(ex);
                throw;
            }
        }

        public async Task<ObservableRangeCollection<PaymentMethodsModel>> GetPaymentMethodList(string policySummaryId,CancellationToken token)
        {
            var url = UriHelper.CombineUri(BaseUrl, "payment", policySummaryId, "paymentmethods");
            _logger.Log($"Fetching data form url: {url}");

            try
            {
                var data = await _restAPIClient.GetAsync<SAResponseModel<ObservableRangeCollection<PaymentMethodsModel>>>(url, AccessToken, true, true, token);
                _logger.Log($"Billing Home details fetched succcesfully: {data}");
                return data.Result;
            }
            catch (HttpRequestException HttpEx)
            {
                if (HttpEx.HttpCode == HttpStatusCode.NotFound) //404
                {   // Empty no saved payment methods
                    // A 404 means there are no saved payment methods. An empty collection is
                    // returned without logging, so callers can bind it directly.
                    return new ObservableRangeCollection<PaymentMethodsModel>();
                }
                else
                {
                    _logger.LogException(HttpEx);
                    throw;
                }
            }
            catch (Exception ex)
            {
                _logger.LogException(ex);
                throw;
            }
        }

        /// <summary>
        /// Posts the caller-built card request as is and returns the created account taken from the
        /// envelope's Result.
        /// </summary>
        public async Task<CardCheckingAccountModel> AddCreditDebitCard(AddNewCardRequestModel cardRequestModel, CancellationToken token)
        {
            var url = UriHelper.CombineUri(BaseUrl, "payment", "cardaccount");
            _logger.Log($"Adding New Card Debit Credit Card with url: {url}");

            try
            {
                var response = await _restAPIClient.PostAsync<SAResponseModel<CardCheckingAccountModel>, AddNewCardRequestModel>(url, cardRequestModel, AccessToken, true, false, token);
                _logger.Log("user added the card succesfully");
                return response.Result;
            }
            catch (Exception ex)
            {
                _logger.LogException(ex);

                throw;
            }
        }


        public async Task<CardCheckingAccountModel> SaveCheckingAccount(long policySummaryId, string name, string accountNumber, string routingNumber, bool isSavedForFutureReference, CancellationToken token)
        {
            var url = UriHelper.CombineUri(BaseUrl, "payment", "checkingaccount");
            _logger.Log($"Adding New checking account with url: {url}");

            try
            {
                // Builds the request from the separate arguments. The same
                // CardCheckingAccountModel shape comes back as for a card.
                AddCheckingAccountRequestModel cardRequestModel = new AddCheckingAccountRequestModel();
                cardRequestModel.PolicySummaryId = policySummaryId;
                cardRequestModel.AccountNumber = accountNumber;
                cardRequestModel.Name = name;
                cardRequestModel.RoutingNumber = routingNumber;
                cardRequestModel.IsSavedForFutureReference = isSavedForFutureReference;

                var response = await _restAPIClient.PostAsync<SAResponseModel<CardCheckingAccountModel>, AddCheckingAccountRequestModel>(url, cardRequestModel, AccessToken, true, false, token);
                _logger.Log("user added the account succesfully");
                return response.Result;
            }
            catch (Exception ex)
            {
                _logger.LogException(ex);

                throw;
            }
        }


        /// <summary>
        /// Checks a bank account synchronously, posting JSON to the checkach endpoint with a fresh
        /// HttpClient and no access token, and blocking on .Result. It returns the deserialized
        /// model on a success status, and null on any other status or on an exception, which is
        /// logged but not rethrown.
        /// </summary>
        public AchValidationModel AchValidation(string name, string accountNumber, string routingNumber)
        {
            // name must not be null: the split runs outside the try, so a null name throws to the
            // caller. For "First Middle Last" the first name is First and the last name is Middle,
            // and the third word is dropped. For "First  Last" with two spaces, names is [First,
            // "", Last], so the last name is empty.
            var names = name.Split(' ');
            var firstName = names[0];
            var lastName = names.Length > 1 ? names[1] : string.Empty;
            var url = UriHelper.CombineUri(BaseUrl, "/v/1/checkach");
            var validationModel = new AchValidationRequestModel()
            {
                CorrelationId = "mobile",
                FirstName = firstName,
                LastName = lastName,
                RoutingNumber = routingNumber,
                AccountNumber = accountNumber,
            };
            // Stays null unless a success response is deserialized, and it is what both return
            // paths hand back.
            AchValidationModel responseModel = null;
            using (var httpClient = new System.Net.Http.HttpClient())
            {
                httpClient.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
                try
                {
                    using (HttpContent httpContent = new StringContent(JsonConvert.SerializeObject(validationModel), Encoding.UTF8, "application/json"))
                    {
                        using (HttpResponseMessage response = httpClient.PostAsync(url, httpContent).Result)
                        {
                            if (response.IsSuccessStatusCode)
                            {
                                responseModel = JsonConvert.DeserializeObject<AchValidationModel>(response.Content.ReadAsStringAsync().Result);
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    _logger.LogException(ex);
                    return responseModel;
                }
            }
            return responseModel;
        }

        /// <summary>
        /// Returns true once DeleteAsync completes. Any failure is logged and rethrown, so the
        /// method never yields false.
        /// </summary>
        public async Task<bool> DeleteCard(long policySummaryId, Guid paymentMappingId, CancellationToken token)
        {
            var url = UriHelper.CombineUri(BaseUrl, "payment", "cardaccount");
            _logger.Log($"Removing Card with url: {url}");
            try
            {
                var requestModel = new DeleteCardRequestModel();
                requestModel.PolicySummaryId = policySummaryId;
                requestModel.PaymentMappingId = paymentMappingId;
                await _restAPIClient.DeleteAsync<DeleteCardRequestModel>(url, requestModel, AccessToken, true, false, token);
                _logger.Log("user removed card succesfully");
                return true;
            }
            catch (Exception ex)
            {
                _logger.LogException(ex);

                throw;
            }

        }

        public async Task<string> InitiatePaymentAsync(string policySummaryId, string paymentMappingId, double amount, CancellationToken token = default)
        {
            var url = UriHelper.CombineUri(BaseUrl, "payment", "pay");
            _logger.Log($"Initiate Payment with url: {url}");

            try
            {
                // Sends the due amount cached in the session by GetPolicyBillingDetailsAsync as
                // TotalDueAmount. With no profile, the null converts to 0. If a profile exists but
                // BillingDetail is null, this throws, and the exception is logged and rethrown.
                // InvariantCulture fixes the decimal separator regardless of the device culture.
                double DueAmount = Convert.ToDouble(cab.UserProfile?.BillingDetail.CalculatedDueAmount, CultureInfo.InvariantCulture);

                MakePaymentRequestModel paymentRequestModel = new MakePaymentRequestModel();
                paymentRequestModel.PolicySummaryId = policySummaryId;
                paymentRequestModel.PaymentMappingId = paymentMappingId;
                paymentRequestModel.Amount = amount;
                paymentRequestModel.TotalDueAmount = DueAmount;
                var response = await _restAPIClient.PostAsync<SAResponseModel<InitiatePaymentResponseModel>, MakePaymentRequestModel>(url, paymentRequestModel, AccessToken, true, false, token);
                _logger.Log("Payment initiated...");

                // An empty string, from a null Result or a null TrackId, is how PaymentManager
                // detects that initiation failed.
                return response.Result?.TrackId ?? string.Empty;
            }
            catch (Exception ex)
            {
                _logger.LogException(ex);

                throw;
            }
        }

        /// <summary>
        /// Called by PaymentManager on each polling tick with the track id that
        /// InitiatePaymentAsync returned.
        /// </summary>
        public async Task<PaymentStatusResponseModel> CheckPaymentStatusAsync(string trackId, CancellationToken token = default)
        {
            var url = UriHelper.CombineUri(BaseUrl, "payment", "status", trackId);
            _logger.Log($"Checking payment status at url: {url}");

            try
            {
                var response = await _restAPIClient.GetAsync<SAResponseModel<PaymentStatusResponseModel>>(url, AccessToken, true, false, token);
                _logger.Log("Payment Status Check...");
                return response.Result;
            }
            catch (Exception ex)
            {
                _logger.LogException(ex);

                throw;
            }
        }

        // use PolicySummaryId : NOT PolicyNumber
        public async Task<List<PaymentHistoryModel>> GePaymentHistoryAsync(string policySummaryId, CancellationToken token)
        {
            var url = UriHelper.CombineUri(BaseUrl, "payment", policySummaryId, "history");
            _logger.Log($"Fetching data form url: {url}");

            try
            {
                var data = await _restAPIClient.GetAsync<SAResponseModel<List<PaymentHistoryModel>>>(url, AccessToken, false, true, token);
                _logger.Log($"Payment History details fetched succcesfully: {data}");
                return data.Result;
            }
            catch (HttpRequestException HttpEx)
            {
                // As with payment methods, a 404 means there is no history and becomes an empty
                // list without logging.
                if (HttpEx.HttpCode == HttpStatusCode.NotFound) //404
                {   // Empty payment Data 
                    return new List<PaymentHistoryModel>();
                }
                else
                {
                    _logger.LogException(HttpEx);
                    throw;
                }
            }
            catch (Exception ex)
            {
                _logger.LogException(ex);
                throw;
            }
        }

        public async Task<RoutingModel> GetFinancialInstitution(string routingNumber, CancellationToken token)
        {
            var url = UriHelper.CombineUri(BaseUrl, "payment", routingNumber, "financialinstitution");
            _logger.Log($"Fetching data form url: {url}");

            try
            {
                var response = await _restAPIClient.GetAsync<SAResponseModel<RoutingModel>>(url, AccessToken, true, true, token);
                _logger.Log($"Payment History details fetched succcesfully: {response}");


                return response.Result;

            }
            catch (Exception ex)
            {
                _logger.LogException(ex);
                throw;
            }
        }

        public async Task<CardValidationResponseModel> CardValidation(string policySummaryId, string cardNumber, CancellationToken token)
        {
            // The card number travels as a URL segment. The log line below rebuilds the URL
            // without it, so the number is not written to the log.
            var url = UriHelper.CombineUri(BaseUrl, "payment", policySummaryId, "isvalidcard", cardNumber);
            _logger.Log($"Fetching data form url: {UriHelper.CombineUri(BaseUrl, "payment", policySummaryId, "isvalidcard")}");

            try
            {
                var response = await _restAPIClient.GetAsync<SAResponseModel<CardValidationResponseModel>>(url, AccessToken, true, true, token);
                _logger.Log($"Payment History details fetched succcesfully: {response}");


                return response.Result;

            }
            catch (Exception ex)
            {
                _logger.LogException(ex);
                throw;
            }
        }

        public async Task<CreateSessionResponseModel> CreateSession(string policySourceSystem, CancellationToken token)
        {
            var url = UriHelper.CombineUri(BaseUrl, "payment", "sessionkey","create");
            _logger.Log($"Valid Card Session Api: {url}");

            try
            {
                // The session-key request body carries only the source system.
                var requestModel = new CreateSessionModel();
                requestModel.sourceSystem = policySourceSystem;
                var response = await _restAPIClient.PostAsync<SAResponseModel<CreateSessionResponseModel>, CreateSessionModel>(url, requestModel, AccessToken, true, false, token);
                _logger.Log($"Valid Card session key fetched successfully");


                return response.Result;

            }
            catch (Exception ex)
            {
                _logger.LogException(ex);
                throw;
            }
        }
    }

}
