/*
 * Billing snapshot for one policy as sent by the server, plus computed getters that turn its
 * amounts and dates into the answers the billing status logic needs. DueAmount stays a string and
 * is parsed with the invariant culture whenever a getter needs a number, so a null or non-numeric
 * value makes those getters throw. Every day count compares DueDate against the server-supplied
 * SystemDate rather than the device clock.
 */
using System.Globalization;
using System;
using Newtonsoft.Json;
using Galbera.ServicingPortal.Mobile.Core.Helpers.Convertors;

namespace Galbera.ServicingPortal.Mobile.Core.Models
{
    public class BillingDetail : BaseModel
    {
        
        [JsonProperty(PropertyName = "policySummaryId")]
        public long PolicySummaryId { get; set; }
        
        [JsonProperty(PropertyName = "categoryId")]
        public long CategoryId { get; set; }
        
        [JsonProperty(PropertyName = "nextLevelMappingId")]
        public Guid NextLevelMappingId { get; set; }
        
        [JsonProperty(PropertyName = "dueAmount")]
        public string DueAmount { get; set; }
        
        /// <summary>
        /// Zero or negative balances become "0"; positive ones return the original string
        /// unchanged, so "45.1" stays "45.1" rather than being reformatted.
        /// </summary>
        public string CalculatedDueAmount
        {
            get
            {
                if (double.Parse(DueAmount, CultureInfo.InvariantCulture) <= 0)
                {
                    return "0";
                }
                return DueAmount;
            }
        }
        [JsonProperty(PropertyName = "dueDate")]
        public DateTimeOffset DueDate { get; set; }
        
        [JsonProperty(PropertyName = "minimumAmountToPay")]
        public string MinimumAmountToPay { get; set; }
        
        [JsonProperty(PropertyName = "isAutoPayEnabled")]
        public bool IsAutoPayEnabled { get; set; }
        
        [JsonProperty(PropertyName = "autoPayDate")]
        public DateTimeOffset AutoPayDate { get; set; }
        
        [JsonProperty(PropertyName = "cancelledDate")]
        [JsonConverter(typeof(FixedIsoDateTimeOffsetConverter))]
        public DateTimeOffset CancelledDate { get; set; }
        
        [JsonProperty(PropertyName = "isReinstated")]
        public bool IsReinstated { get; set; }
        
        [JsonProperty(PropertyName = "daysBefore")]
        public int DaysBefore { get; set; }
        
        [JsonProperty(PropertyName = "daysAfter")]
        public int DaysAfter { get; set; }

        [JsonProperty(PropertyName = "serverDate")]
        public DateTimeOffset SystemDate { get; set; }

        [JsonProperty(PropertyName = "isNoCC")]
        public bool IsNoCc { get; set; }
        
        [JsonProperty(PropertyName = "isNoCardAccount")]
        public bool IsNoCardAccount { get; set; }
        
        [JsonProperty(PropertyName = "paymentStatus")]
        public string PaymentStatus { get; set; }
        
        [JsonProperty(PropertyName = "paymentProcessingAmount")]
        public string PaymentProcessingAmount { get; set; }
        
        [JsonProperty(PropertyName = "lastUpdatedAt")]
        public DateTimeOffset? LastUpdatedAt { get; set; }
        
        /// <summary>
        /// Empty without a timestamp; otherwise the date in MM/dd/yy plus the offset's own clock
        /// time in 12-hour form, so 14:05 shows as 02:05 with the culture's PM designator. The
        /// "(ET)" suffix is fixed text, and nothing here converts time zones.
        /// </summary>
        public string ViewStoreRefreshDate => !LastUpdatedAt.HasValue ? string.Empty :
            "Last updated  " 
            + LastUpdatedAt.Value.Date.ToString("MM/dd/yy") 
            + " at  " 
            + LastUpdatedAt.Value.DateTime.ToString("hh:mm tt") 
            + " (ET)";
        
        /// <summary>
        /// A zero or negative balance counts as up to date outright. Otherwise TimeSpan.Days
        /// truncates the full-timestamp gap: a due date 7 days 20 hours ahead with DaysBefore 7
        /// gives 7 &gt; 7, which is false.
        /// </summary>
        public bool IsAccountUpdated
        {
            get
            {
                if (Convert.ToDouble(CalculatedDueAmount, CultureInfo.InvariantCulture) <= 0)
                {
                    return true;
                }
                return (DueDate.Subtract(SystemDate).Days > DaysBefore);
            }
        }
        
        /// <summary>
        /// Compares calendar dates, not instants: system time 23:00 and a due time of 01:00 three
        /// days later gives 3. A due date later the same day, or one already passed, gives 0.
        /// </summary>
        public int DaysLeftBeforeDueDate
        {
            get
            {
                if (SystemDate > DueDate)
                {
                    return 0;
                }
                var days = Convert.ToInt16(DueDate.Date.Subtract(SystemDate.Date).TotalDays);

                if (days > 0)
                {
                    return days;
                }
                return 0;
            }
        }
        
        /// <summary>
        /// Counts nothing itself: from the due date onward it passes through the server's
        /// DaysAfter, floored at 0; before the due date it is 0.
        /// </summary>
        public int DaysRemainingInPolicyCancallation
        {
            get
            {
                if (SystemDate < DueDate)
                {
                    return 0;
                }

                if (DaysAfter > 0)
                {
                    return DaysAfter;
                }

                return 0;
            }
        }

        /// <summary>
        /// Whole days, truncated: a gap of 30 days 5 hours gives 30. A CancelledDate left at its
        /// default value yields a negative span and so returns 0.
        /// </summary>
        public int MaxGracePeriodInDays
        {
            get
            {
                var days = CancelledDate.Subtract(DueDate).Days;

                if (days > 0)
                {
                    return days;
                }
                return 0;
            }
        }
        
        /// <summary>
        /// True only when both dates fall on the same calendar day; any exception from the
        /// conversion is swallowed and reported as false.
        /// </summary>
        public bool IsDueDateToday
        {
            get
            {
                try
                {
                    var systemDate = SystemDate.Date;
                    var days = Convert.ToInt16(DueDate.Date.Subtract(systemDate).TotalDays);
                    return (days == 0);
                }
                catch
                {
                    return false;
                }
            }
        }
    }
}
