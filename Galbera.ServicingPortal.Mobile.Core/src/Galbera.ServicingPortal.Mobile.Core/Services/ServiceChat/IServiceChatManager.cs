/*
 * Contract for fetching chat availability with no arguments, returning the same response model as
 * IServiceChatService.
 */
using System.Threading.Tasks;
using Galbera.ServicingPortal.Mobile.Core.Models;

namespace Galbera.ServicingPortal.Mobile.Core.Services.ServiceChat
{
    public interface IServiceChatManager
    {
        Task<ChatAvailableResponseModel> GetChatAvailability();
    }
}
