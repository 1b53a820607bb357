/*
 * Contract for the chat-availability call, which takes a ChatRequestModel and an optional
 * cancellation token that defaults to none, so callers may leave the token out.
 */
using System.Threading.Tasks;
using Galbera.ServicingPortal.Mobile.Core.Models;
using Galbera.ServicingPortal.Mobile.Core.Models.RequestModels;
using System.Threading;

namespace Galbera.ServicingPortal.Mobile.Core.Services.ServiceChat
{
    public interface IServiceChatService
    {
        Task<ChatAvailableResponseModel> GetChatAvailability(ChatRequestModel chatRequest,CancellationToken token = default(CancellationToken));
    }
}
