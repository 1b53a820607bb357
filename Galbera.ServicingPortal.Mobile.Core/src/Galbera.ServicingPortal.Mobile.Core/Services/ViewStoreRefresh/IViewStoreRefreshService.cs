/*
 * Declares view store refresh calls: one returns a refresh model, and the other returns a status
 * model for a string track id. Both take optional cancellation.
 */
using System.Threading;
using System.Threading.Tasks;
using Galbera.ServicingPortal.Mobile.Core.Models;

namespace Galbera.ServicingPortal.Mobile.Core.Services.ViewStoreRefresh
{
    public interface IViewStoreRefreshService
    {
        Task<ViewStoreRefreshModel> RefreshViewStore(CancellationToken token = default);

        Task<ViewStoreStatusModel> CheckViewStoreStatusAsync(string trackId, CancellationToken token = default);
    }
}
