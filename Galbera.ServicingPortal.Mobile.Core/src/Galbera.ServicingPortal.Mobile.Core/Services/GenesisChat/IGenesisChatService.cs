 /*
  * Remote chat calls: StartChat returns a ChatModel, and posting, fetching messages or history,
  * typing state and exit each take a participantId, while ReconnectChat takes its own model.
  * GetMessages and GetMessageHistory accept no CancellationToken, so they cannot be cancelled
  * through this contract.
  */
 using Galbera.ServicingPortal.Mobile.Core.Models;
using System.Threading;
using System.Threading.Tasks;

namespace Galbera.ServicingPortal.Mobile.Core.Services.GenesisChat
{
    public interface IGenesisChatService
    {
        Task<ChatModel> StartChat(StartChatRequestModel chatRequestModel, CancellationToken token = default);
        Task<bool> PostMessage(MessageModel messageModel, string participantId, CancellationToken token = default);
        Task<ChatMessagesModel> GetMessages(string participantId);
        Task<ChatMessagesModel> GetMessageHistory(string participantId);
        Task<bool> ExitChat(string participantId, CancellationToken token = default);
        Task<bool> ReconnectChat(ReconnectChatModel reconnectChatModel, CancellationToken token = default);
        Task<bool> GetTypingState(TypingStateModel typingStateModel, string participantId, CancellationToken token = default);
    }
}
