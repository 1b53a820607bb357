/*
 * Payment polling result whose raw PaymentStatus string is translated into the PollingStatus enum.
 * The translation is an exact, case-sensitive match against seven known strings; null, empty and
 * unrecognized values all yield None.
 */
using Newtonsoft.Json;
using Galbera.ServicingPortal.Mobile.Core.Enums;

namespace Galbera.ServicingPortal.Mobile.Core.Models
{
    public class PaymentStatusResponseModel : BaseApiResponseModel
    {
        [JsonProperty(PropertyName = "isSuccess")]
        public bool IsSuccess { get; set; }
        
        [JsonProperty(PropertyName = "paymentStatus")]
        public string PaymentStatus { get; set; }

        [JsonProperty(PropertyName = "message")]
        public string Message { get; set; }

        [JsonProperty(PropertyName = "confirmationNumber")]
        public string ConfirmationNumber { get; set; }


        /// <summary>
        /// Three server strings map to Success and two map to Failure, so callers can test the enum
        /// instead of the text. Example: "Completed" and "APPaymentConfirmed" both give Success.
        /// "completed" in lower case matches nothing and gives None, the same as an unknown status.
        /// </summary>
        public PollingStatus PaymentPollingStatus
        {
            get
            {
                var pollingStatus = PollingStatus.None;

                // Checked first so the Equals calls below never run on a null string.
                if (string.IsNullOrEmpty(PaymentStatus))
                {
                    return pollingStatus;
                }

                if (PaymentStatus.Equals("Pending"))
                {
                    pollingStatus = PollingStatus.Pending;
                }
                else if (PaymentStatus.Equals("InProgress"))
                {
                    pollingStatus = PollingStatus.InProgress;
                }
                else if (PaymentStatus.Equals("Completed"))
                {
                    pollingStatus = PollingStatus.Success;
                }
                else if (PaymentStatus.Equals("Success"))
                {
                    pollingStatus = PollingStatus.Success;
                }
                else if (PaymentStatus.Equals("APPaymentConfirmed"))
                {
                    pollingStatus = PollingStatus.Success;
                }
                else if (PaymentStatus.Equals("PaymentGateWayError"))
                {
                    pollingStatus = PollingStatus.Failure;
                }
                else if (PaymentStatus.Equals("ValidationError"))
                {
                    pollingStatus = PollingStatus.Failure;
                }

                return pollingStatus;
            }
        }
    }
}
