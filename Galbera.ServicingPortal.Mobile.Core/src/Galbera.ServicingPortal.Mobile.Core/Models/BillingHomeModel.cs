/*
 * Top-level billing response for a policy: owner, policy identity, dates, cancellation flag and a
 * nested BillingDetail. PolicyBillingStatus is recomputed on every read by walking an ordered
 * chain of checks over BillingDetail, with a separate branch for cancelled policies. Those checks
 * read BillingDetail's computed getters, so a DueAmount that cannot be parsed surfaces as an
 * exception from this property.
 */
using System.Globalization;
using System;
using Newtonsoft.Json;
using Galbera.ServicingPortal.Mobile.Core.Enums;
using Galbera.ServicingPortal.Mobile.Core.Helpers.Convertors;

namespace Galbera.ServicingPortal.Mobile.Core.Models
{
    public class BillingHomeModel : BaseApiResponseModel
    {
        [JsonProperty(PropertyName = "email")]
        public string Email { get; set; }
        
        [JsonConverter(typeof(JsonStringTitleCaseConvertor))]
        [JsonProperty(PropertyName = "policyOwnerName")]
        public string PolicyOwnerName { get; set; }

        [JsonProperty(PropertyName = "isCAUser")] 
        public bool IsCaUser { get; set; }

        [JsonProperty(PropertyName = "policySourceSystem")]
        public string PolicySourceSystem { get; set; }

        [JsonProperty(PropertyName = "policyStatus")]
        public string PolicyStatus { get; set; }

        [JsonProperty(PropertyName = "policySubStatus")]
        public string PolicySubStatus { get; set; }

        [JsonProperty(PropertyName = "policySummaryId")]
        public long PolicySummaryId { get; set; }

        [JsonProperty(PropertyName = "startDate", NullValueHandling = NullValueHandling.Ignore)]
        [JsonConverter(typeof(FixedIsoDateTimeOffsetConverter))]
        public DateTimeOffset StartDate { get; set; }

        [JsonProperty(PropertyName = "expireDate", NullValueHandling = NullValueHandling.Ignore)]
        [JsonConverter(typeof(FixedIsoDateTimeOffsetConverter))]
        public DateTimeOffset ExpireDate { get; set; }

        [JsonProperty(PropertyName = "cancelledDate")]
        [JsonConverter(typeof(FixedIsoDateTimeOffsetConverter))]
        public DateTimeOffset CancelledDate { get; set; }

        [JsonProperty(PropertyName = "policyNumber")]
        public string PolicyNumber { get; set; }

        [JsonProperty(PropertyName = "policyType")]
        public string PolicyType { get; set; }

        [JsonProperty(PropertyName = "isCancelled")]
        public bool IsCancelled { get; set; }

        [JsonProperty(PropertyName = "subscriptionKey")]
        public string SubscriptionKey { get; set; }

        [JsonProperty(PropertyName = "isAppSupported")]
        public bool IsAppSupported { get; set; }

        [JsonProperty(PropertyName = "billingDetail")]
        public BillingDetail BillingDetail { get; set; }
        
        public PolicyBillingStatus PolicyBillingStatus => GetPolicyBillingStatus();

        /// <summary>
        /// The first matching rule wins, so order matters: a PaymentStatus of exactly "2" outranks
        /// cancellation, cancellation outranks the up-to-date test, and so on down the chain.
        /// Example: balance "120", due in 3 days, DaysBefore 5. It is not up to date (3 &gt; 5 is
        /// false), not due today and not past due, so the result is DaysLeftBeforeDueDate. With the
        /// due date 10 days out it would be UpToDate instead.
        /// </summary>
        private PolicyBillingStatus GetPolicyBillingStatus()
        {
            var policyBillingStatus = PolicyBillingStatus.Unknown;

            if (BillingDetail == null) return policyBillingStatus;

            // Exact, case-sensitive string comparison; any other payment status falls through to
            // the remaining checks.
            if (BillingDetail.PaymentStatus == "2")
            {
                policyBillingStatus = PolicyBillingStatus.PaymentInProgress;
            }
            else if (IsCancelled)
            {
                policyBillingStatus = GetPolicyCancalledSubStatus();
            }
            else if (BillingDetail.IsAccountUpdated)
            {
                policyBillingStatus = PolicyBillingStatus.UpToDate;
            }
            else if (BillingDetail.IsDueDateToday)
            {
                policyBillingStatus = PolicyBillingStatus.TodayIsDueDate;
            }
            else if (BillingDetail.DaysRemainingInPolicyCancallation > 0)
            {
                policyBillingStatus = PolicyBillingStatus.DaysPassesAfterDueDate;
            }
            else if (BillingDetail.DaysLeftBeforeDueDate > 0)
            {
                policyBillingStatus = PolicyBillingStatus.DaysLeftBeforeDueDate;
            }

            // Stays Unknown when no rule matched, for example a past-due account whose DaysAfter
            // is 0 and whose DaysBefore is not negative.
            return policyBillingStatus;
        }

        /// <summary>
        /// Reached only for cancelled policies with a non-null BillingDetail. Reinstatable takes
        /// precedence over any balance. Otherwise a positive calculated balance such as "35.00"
        /// selects the pending-amount status, and a zero or negative balance selects plain
        /// not-reinstatable.
        /// </summary>
        private PolicyBillingStatus GetPolicyCancalledSubStatus()
        {
            var statusCalculated = PolicyBillingStatus.Unknown;

            if (BillingDetail.IsReinstated)
            {
                statusCalculated = PolicyBillingStatus.PolicyIsCancalledButReInstatable;
            }
            else if (Convert.ToDouble(BillingDetail.CalculatedDueAmount, CultureInfo.InvariantCulture) > 0)
            {
                statusCalculated = PolicyBillingStatus.PolicyIsCancalledAndNotReInstatableWithPendingDueAmount;
            }
            else
            {
                statusCalculated = PolicyBillingStatus.PolicyIsCancalledAndNotReInstatable;
            }
            return statusCalculated;
        }


        /// <summary>
        /// Serializes every public readable property, including the computed PolicyBillingStatus
        /// and BillingDetail's computed getters. Calling it therefore evaluates them and can throw
        /// wherever they throw.
        /// </summary>
        public override string ToString()
        {
            return JsonConvert.SerializeObject(this);
        }
    }
}
