/*
 * One payment history row, with display helpers derived from the raw values.
 */
using System;
using System.Globalization;
using Newtonsoft.Json;

namespace Galbera.ServicingPortal.Mobile.Core.Models
{
    public class PaymentHistoryModel : BaseApiResponseModel
    {
        
        [JsonProperty(PropertyName = "policySummaryId")]
        public long PolicySummaryId { get; set; }
        
        [JsonProperty(PropertyName = "totalAmountPaid")]
        public string TotalAmountPaid { get; set; }
        
        [JsonProperty(PropertyName = "paymentDue")]
        public DateTime PaymentDue { get; set; }


        public string TotalAmountPaidAutomationName => $"{Amount} dollars";
        
        /// <summary>
        /// Parses TotalAmountPaid with the invariant culture, then formats two decimals with the
        /// current culture: "12.5" gives "12.50", and TotalAmountPaidAutomationName then reads
        /// "12.50 dollars".
        /// </summary>
        public string Amount => Convert.ToDouble(TotalAmountPaid, CultureInfo.InvariantCulture).ToString("0.00")??"";

        public string PaymentDueDate => PaymentDue.ToString("MM/dd/yyyy");
    }
}
