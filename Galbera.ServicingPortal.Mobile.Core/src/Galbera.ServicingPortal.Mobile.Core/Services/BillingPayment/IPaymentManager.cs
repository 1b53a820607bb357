/*
 * InitiatePaymentAsync returns void, so through this contract a payment's outcome is seen only
 * through the success, error and timeout events; PausePaymentPolling is a settable flag. Both
 * completion events use the one-string NotifyProcessCompletionWithSucess delegate.
 */
namespace Galbera.ServicingPortal.Mobile.Core.Services.BillingPayment
{
    public interface IPaymentManager
    {
        bool PausePaymentPolling { get; set; }
        public event NotifyProcessCompletionWithSucess PaymentProcessCompletedWithSuccess;
        public event NotifyProcessCompletionWithSucess PaymentProcessCompletedWithError;
        public event NotifyProcessTimeout PaymentProcessTimeout;
        void InitiatePaymentAsync(string PolicySummaryId, string PaymentMappingId, double amount, string policyNumber);
    }
    public delegate void NotifyProcessCompletionWithError(string error);
    public delegate void NotifyProcessCompletionWithSucess(string confirmationNumber);
    public delegate void NotifyProcessTimeout();
}
