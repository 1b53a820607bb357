/*
 * Declares an asynchronous contract that returns a list of payment history models for a policy
 * summary id given as a string, with optional cancellation.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Galbera.ServicingPortal.Mobile.Core.Models;

namespace Galbera.ServicingPortal.Mobile.Core.Services.PaymentHistory
{
    public interface IPaymentHistoryServices
    {
        Task<List<PaymentHistoryModel>> GePaymentHistoryAsync(string policySummaryId, CancellationToken token = default(CancellationToken));
    }
}
