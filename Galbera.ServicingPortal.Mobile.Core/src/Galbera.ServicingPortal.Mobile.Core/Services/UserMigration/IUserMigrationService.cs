/*
 * Declares asynchronous user migration calls keyed by email, one returning a status and one
 * posting a password reset, each yielding a bool.
 */
using System.Threading;
using System.Threading.Tasks;

namespace Galbera.ServicingPortal.Mobile.Core.Services.UserMigration
{
    public interface IUserMigrationService
    {
        Task<bool> GetUserMigrationStatusAsync(string email, bool forceRefresh = true,
            CancellationToken token = default);

        Task<bool> PostUserMigrationPasswordReset(string email, bool forceRefresh = true,
            CancellationToken token = default);
    }
}
