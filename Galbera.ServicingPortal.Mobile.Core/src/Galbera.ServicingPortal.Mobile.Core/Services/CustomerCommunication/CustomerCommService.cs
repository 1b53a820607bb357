/*
 * Posts customer-communication requests for a policy to the portal REST API. One call sends
 * payment details to the payment endpoint; the other asks the publish endpoint to send a message
 * of a given type. Both build a request model and post it with the session's access token from the
 * base service. Any failure is logged and rethrown, so callers must handle the errors themselves.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Galbera.ServicingPortal.Mobile.Core.Core.APIClient.Interface;
using Galbera.ServicingPortal.Mobile.Core.Core.Loggers;
using Galbera.ServicingPortal.Mobile.Core.Enums;
using Galbera.ServicingPortal.Mobile.Core.Helpers;
using Galbera.ServicingPortal.Mobile.Core.Models;
using Galbera.ServicingPortal.Mobile.Core.Services.Authentication;
using Galbera.ServicingPortal.Mobile.Core.Services.Base;

namespace Galbera.ServicingPortal.Mobile.Core.Services.CustomerCommunication
{
    public class CustomerCommService : BaseRestApiService, ICustomerCommService
    {
        public CustomerCommService(IRestApiClient restAPIClient, ILogger logger, ISessionStore sessionStore)
            : base(restAPIClient, logger, sessionStore)
        {
        }

        /// <summary>
        /// Builds a payment model from the arguments and posts it to
        /// {BaseUrl}/customercommunication/payment. The post's return value is not inspected, so
        /// success is signalled only by returning an empty string without throwing. forceRefresh
        /// and token are passed to the client unchanged.
        /// </summary>
        public async Task<string> SendPaymentConfirmation(string firstName,
                string policyNumber,
                string emailAddress,
                string policyOwner,
                DateTime paymentDate,
                int chargedAmount,
                bool forceRefresh = true,
                CancellationToken token = default)
        {
            var url = UriHelper.CombineUri(BaseUrl, "customercommunication", "payment");
            _logger.Log($"Try linking a policy {policyNumber} with url: {url}");
            try
            {
                var model = new CustomerCommunicationPaymentModel
                {
                    FirstName = firstName,
                    PolicyNumber = policyNumber,
                    EmailAddress = emailAddress,
                    PolicyOwner = policyOwner,
                    PaymentDate = paymentDate,
                    ChargedAmount = chargedAmount,
                };
                await _restAPIClient.PostAsync<CustomerCommunicationPaymentModel>(url, model, AccessToken, forceRefresh, false, token);
                _logger.Log($"user linked the policy succesfully");
                return "";
            }
            catch (Exception e)
            {
                _logger.LogException(e);
                throw;
            }
        }

        /// <summary>
        /// Asks the publish endpoint to send communication of the given CcPublishType for the
        /// policy. Like SendPaymentConfirmation, it returns an empty string on success and rethrows
        /// after logging.
        /// </summary>
        public async Task<string> SendEmailConfirmation(CcPublishType type, string policyNumber, bool forceRefresh = true,
            CancellationToken token = default)
        {
            var url = UriHelper.CombineUri(BaseUrl, "customercommunication", "publish");
            _logger.Log($"Try linking a policy {policyNumber} with url: {url}");
            try
            {
                // The enum is sent as its underlying integer, so renumbering CcPublishType members
                // changes what the server receives.
                var model = new CustomerCommunicationPublishModel
                {
                    PolicyNumber = policyNumber,
                    Type = (int)type
                };
                await _restAPIClient.PostAsync<CustomerCommunicationPublishModel>(url, model, AccessToken, forceRefresh, false, token);
                _logger.Log($"user linked the policy succesfully");
                return "";
            }
            catch (Exception e)
            {
                _logger.LogException(e);
                throw;
            }
        }
    }
}
