/*
 * Narrower contract with only SetUserId, the same signature as in IAnalyticsService.
 */
namespace Galbera.ServicingPortal.Mobile.Core.Services.Analytics
{
    public interface IFollowAnalyticsService
    {
        void SetUserId(string userID);
    }
}
