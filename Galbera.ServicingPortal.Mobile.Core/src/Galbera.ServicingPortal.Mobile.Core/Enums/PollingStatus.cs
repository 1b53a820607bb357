/*
 * Polling states from None (the default 0) through Pending and InProgress to Success or Failure.
 */
namespace Galbera.ServicingPortal.Mobile.Core.Enums
{
    public enum PollingStatus
    {
        None,
        Pending,
        InProgress,
        Success,
        Failure
    }
}
