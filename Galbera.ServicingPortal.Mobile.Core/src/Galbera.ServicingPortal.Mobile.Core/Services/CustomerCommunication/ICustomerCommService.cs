/*
 * Sends a payment confirmation built from name, policy, email, owner, date and amount, or a typed
 * email confirmation chosen by CcPublishType. Both return a string and default forceRefresh to
 * true, and chargedAmount is an int with no fractional part.
 */
using Galbera.ServicingPortal.Mobile.Core.Enums;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Galbera.ServicingPortal.Mobile.Core.Services.CustomerCommunication
{
    public interface ICustomerCommService
    {
        Task<string> SendPaymentConfirmation(
             string firstName,
             string policyNumber,
             string emailAddress,
             string policyOwner,
             DateTime paymentDate,
             int chargedAmount,
             bool forceRefresh = true,
             CancellationToken token = default);

        Task<string> SendEmailConfirmation(
            CcPublishType type,
            string policyNumber,
            bool forceRefresh = true,
            CancellationToken token = default);
    }
}
