/*
 * Declares a view store refresh manager that reports outcomes through three events: success, error
 * with a message string, and timeout. It also exposes an in-progress flag, an asynchronous start
 * and a synchronous Stop.
 */
using System.Threading.Tasks;

namespace Galbera.ServicingPortal.Mobile.Core.Services.ViewStoreRefresh
{
    public delegate void NotifyProcessCompletionWithSucess();
    public delegate void NotifyProcessCompletionWithError(string error);

    public delegate void NotifyProcessTimeout();

    public interface IViewStoreRefreshManager 
    {
        bool ViewStoreRefreshInProgress { get; }

        event NotifyProcessCompletionWithSucess ViewStoreRefreshCompletedWithSuccess;

        event NotifyProcessCompletionWithError ViewStoreRefreshCompletedWithError;

        event NotifyProcessTimeout ViewStoreRefreshTimeout;

        Task InitiateViewStoreAsync();

        void Stop();
    }
}
