/*
 * Wraps the chat server's REST endpoints under a base URL read from configuration key
 * chatConfig.baseChatApiUrl, not the base service's BaseUrl. Each method builds a URL, usually
 * ending with the participant id, calls the REST client and returns its result. Failures are
 * logged and turned into null or false instead of being thrown, so callers such as ChatManager
 * must check the return value. Every request passes an empty string where CustomerCommService
 * passes the access token.
 */
using System;
using Galbera.ServicingPortal.Mobile.Core.Core.APIClient.Interface;
using Galbera.ServicingPortal.Mobile.Core.Core.Configurations;
using Galbera.ServicingPortal.Mobile.Core.Core.Loggers;
using Galbera.ServicingPortal.Mobile.Core.Helpers;
using Galbera.ServicingPortal.Mobile.Core.Models;
using Galbera.ServicingPortal.Mobile.Core.Services.Authentication;
using System.Threading;
using System.Threading.Tasks;
using Galbera.ServicingPortal.Mobile.Core.Services.Base;

namespace Galbera.ServicingPortal.Mobile.Core.Services.GenesisChat
{
    public class GenesisChatService : BaseRestApiService, IGenesisChatService
    {
        /// <summary>
        /// Read once in the constructor, so configuration changes made after construction are not
        /// picked up.
        /// </summary>
        private readonly string baseApiUrl;

        public GenesisChatService(IRestApiClient restAPIClient,
            ILogger logger, ISessionStore session) : base(restAPIClient, logger, session)
        {
            baseApiUrl = AppConfigurations.Instance().GetValue($"chatConfig.baseChatApiUrl");
        }

        /// <summary>
        /// Posts the start request to {base}/start and returns the parsed ChatModel, or null on any
        /// failure.
        /// </summary>
        public async Task<ChatModel> StartChat(StartChatRequestModel chatRequestModel ,CancellationToken token = default)
        {
            var url = UriHelper.CombineUri(baseApiUrl, "start");
            _logger.Log($"Fetching data form url: {url}");
            try
            {
                var response = await _restAPIClient.PostAsync<ChatModel ,StartChatRequestModel>(url, chatRequestModel,"",true,false, token);
                _logger.Log($"Chat session started succcesfully");
                return response;
            }
            catch (Exception e)
            {
                _logger.LogException(e);
                return null;
            }
        }

        /// <summary>
        /// Posts a message to send-message/{participantId}. The bool comes from the client's post
        /// result, and any exception becomes false.
        /// </summary>
        public async Task<bool> PostMessage(MessageModel messageModel ,string participantId,CancellationToken token = default)
        {
            var url = UriHelper.CombineUri(baseApiUrl, "send-message" , participantId);
            _logger.Log($"Fetching data form url: {url}");
            try
            {
                var response = await _restAPIClient.PostAsync<MessageModel>(url,messageModel,"",true,false, token);
                _logger.Log($"Message posted succcesfully");
                return response;
            }
            catch (Exception e)
            {
                _logger.LogException(e);
                return false;
            }
        }

        /// <summary>
        /// Fetches pending messages from messages/{participantId}. It accepts no token and passes
        /// CancellationToken.None, so a running poll cannot be cancelled through this call. Returns
        /// null on failure.
        /// </summary>
        public async Task<ChatMessagesModel> GetMessages(string participantId)
        {
            var url = UriHelper.CombineUri(baseApiUrl, "messages", participantId);
            _logger.Log($"Fetching data form url: {url}");
            try
            {
                var response = await _restAPIClient.GetAsync<ChatMessagesModel>(url, "", CancellationToken.None);
                _logger.Log($"All messages fetched succcesfully");
                return response;
            }
            catch (Exception e)
            {
                _logger.LogException(e);
                return null;
            }
        }

        /// <summary>
        /// Same shape as GetMessages, but against message-history, and also returns null on
        /// failure.
        /// </summary>
        public async Task<ChatMessagesModel> GetMessageHistory(string participantId)
        {
            var url = UriHelper.CombineUri(baseApiUrl, "message-history", participantId);
            _logger.Log($"Fetching data form url: {url}");
            try
            {
                var response = await _restAPIClient.GetAsync<ChatMessagesModel>(url, "", CancellationToken.None);
                _logger.Log($"Message history fetched succcesfully");
                return response;
            }
            catch (Exception e)
            {
                _logger.LogException(e);
                return null;
            }
        }

        /// <summary>
        /// Posts a default, null body to exit/{participantId} and returns false on failure.
        /// </summary>
        public async Task<bool> ExitChat(string participantId, CancellationToken token = default)
        {
            var url = UriHelper.CombineUri(baseApiUrl, "exit", participantId);
            try
            {
                return await _restAPIClient.PostAsync<Object>(url , default,"",true,false, token);

            }
            catch (Exception e)
            {
                _logger.LogException(e);
                return false;
            }
        }

        /// <summary>
        /// Sends the chat and participant ids to reconnect. ChatManager passes this bool straight
        /// back to its own caller.
        /// </summary>
        public async Task<bool> ReconnectChat(ReconnectChatModel reconnectChatModel ,CancellationToken token = default)
        {
            var url = UriHelper.CombineUri(baseApiUrl, "reconnect");
            try
            {
                return await _restAPIClient.PostAsync<ReconnectChatModel>(url , reconnectChatModel,"",true,false, token);

            }
            catch (Exception e)
            {
                _logger.LogException(e);
                return false;
            }
        }

        /// <summary>
        /// Posts the typing-state model to typing-state/{participantId} and returns the post
        /// result, or false on failure.
        /// </summary>
        public async Task<bool> GetTypingState(TypingStateModel typingStateModel ,string participantId,CancellationToken token = default)
        {
            var url = UriHelper.CombineUri(baseApiUrl, "typing-state", participantId);
            try
            {
                return await _restAPIClient.PostAsync<TypingStateModel>(url,typingStateModel,"",true,false, token);

            }
            catch (Exception e)
            {
                _logger.LogException(e);
                return false;
            }
        }
    }
}
