/*
 * Billing situations for a policy. Unknown is 0, the value of any unset field, and three members
 * separate the cancelled cases.
 */
namespace Galbera.ServicingPortal.Mobile.Core.Enums
{
    public enum PolicyBillingStatus
    {
        Unknown,
        UpToDate,
        PaymentInProgress,
        DaysLeftBeforeDueDate,
        DaysPassesAfterDueDate,
        TodayIsDueDate,
        PolicyIsCancalledButReInstatable,
        PolicyIsCancalledAndNotReInstatable,
        PolicyIsCancalledAndNotReInstatableWithPendingDueAmount
    }
}
