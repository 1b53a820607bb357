/*
 * Billing and payment operations: fetch billing details, convenience fees, payment methods and
 * history. Other calls add cards or checking accounts, delete cards, look up a routing number,
 * validate cards and ACH data, create a session, and start and check a payment. All but
 * AchValidation are async, and most take a CancellationToken.
 */
using MvvmHelpers;
using Galbera.ServicingPortal.Mobile.Core.Models;
using Galbera.ServicingPortal.Mobile.Core.Models.RequestModels;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Galbera.ServicingPortal.Mobile.Core.Services.BillingPayment
{
    public interface IBillingPaymentService
    {
        Task<BillingHomeModel> GetPolicyBillingDetailsAsync(CancellationToken token);

        Task<BillingConvenienceFeesModel> GetConvenienceFeesDetails(string policySourceSystem, CancellationToken token);

        Task<ObservableRangeCollection<PaymentMethodsModel>> GetPaymentMethodList(string policySummaryId, CancellationToken token);

        Task<CardCheckingAccountModel> AddCreditDebitCard(AddNewCardRequestModel cardRequestModel, CancellationToken token);

        /// <summary>
        /// policySummaryId is a long here and in DeleteCard but a string in GetPaymentMethodList,
        /// GePaymentHistoryAsync, InitiatePaymentAsync and CardValidation, so callers convert
        /// between the two forms.
        /// </summary>
        Task<CardCheckingAccountModel> SaveCheckingAccount(long policySummaryId, string name, string accountNumber, string routingNumber, bool isSavedForFutureReference, CancellationToken token);

        Task<bool> DeleteCard(long policySummaryId, Guid paymentMappingId, CancellationToken token);

        Task<List<PaymentHistoryModel>>GePaymentHistoryAsync(string policySummaryId, CancellationToken token);

        Task<RoutingModel> GetFinancialInstitution(string routingNumber, CancellationToken token);

        Task<string> InitiatePaymentAsync(string policySummaryId, string paymentMappingId, double amount, CancellationToken token = default);

        Task<PaymentStatusResponseModel> CheckPaymentStatusAsync(string trackId, CancellationToken token = default);

        Task<CardValidationResponseModel> CardValidation(string policySummaryId, string cardNumber, CancellationToken token);

        Task<CreateSessionResponseModel> CreateSession(string policySourceSystem, CancellationToken token);

        /// <summary>
        /// The only synchronous member here, and it takes no token.
        /// </summary>
        AchValidationModel AchValidation(string name,string accountNumber, string routingNumber);
    }
}
