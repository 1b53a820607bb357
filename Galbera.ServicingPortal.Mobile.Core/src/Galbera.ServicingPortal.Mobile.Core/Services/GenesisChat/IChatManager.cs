/*
 * Chat session manager: start with a name, post messages, end, disconnect, reconnect, extend the
 * session, read saved messages and read or set ChatStatus. DisConnectSession and ExtendChatSession
 * are synchronous.
 */
using Galbera.ServicingPortal.Mobile.Core.Enums;
using Galbera.ServicingPortal.Mobile.Core.Models;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Galbera.ServicingPortal.Mobile.Core.Services.GenesisChat
{
    public interface IChatManager
    {
        Task<bool> StartSessionAsync(string name);

        Task EndSessionAsync();

        Task<bool> PostNewMessageAsync(string message);

        ChatStatus ChatStatus { get; set; }
        bool IsChatSessionActive();

        List<Message> GetSavedMessages();

        void DisConnectSession();

        Task<bool> ReConnectSessionAsync();

        void ExtendChatSession();
    }
}
