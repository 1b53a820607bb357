/*
 * Plain settings holder with no JSON attributes. It holds a due date and a due amount kept as
 * text, payment and policy status, a system date, and flags for auto-pay, cancel, reinstate,
 * IsNoCheck and IsNoCC.
 */
using System;

namespace Galbera.ServicingPortal.Mobile.Core.Models
{
    public class QASettingModel : BaseModel
    {
        public DateTime DueDate { get; set; }
        public string PaymentStatus { get; set; }
        public bool IsAutoPayEnabled { get; set; }
        public DateTime SystemDate { get; set; }
        public string PolicyStatus { get; set; }
        public bool IsCancalled { get; set; }
        public bool IsReinstated { get; set; }
        public DateTime  CancelledDate { get; set; }
        public string DueAmount { get; set; }
        public bool IsNoCheck { get; set; }
        public bool IsNoCC { get; set; }
    }
}
