/*
 * Drives one live chat conversation on top of IGenesisChatService. StartSessionAsync or
 * ReConnectSessionAsync creates or restores a ChatSession, saves it in the session store and
 * starts a repeating timer whose ticks pull new messages. The session lives both in _chatSession
 * and in ISessionStore; start, pull, reconnect and end write it back to the store, and several
 * reads use the stored copy. ChatStatus, set by callers, decides what a tick does: paused ticks do
 * nothing, interactive ticks keep the session alive, and non-interactive ticks enforce an idle
 * timeout with a warning event one minute before the end. Incoming messages are announced through
 * Prism events, and user sign-out ends any running session.
 */
using Prism.Events;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Galbera.ServicingPortal.Mobile.Core.Core.Configurations;
using Galbera.ServicingPortal.Mobile.Core.Core.Events;
using Galbera.ServicingPortal.Mobile.Core.Core.Loggers;
using Galbera.ServicingPortal.Mobile.Core.Enums;
using Galbera.ServicingPortal.Mobile.Core.Exceptions;
using Galbera.ServicingPortal.Mobile.Core.Models;
using Galbera.ServicingPortal.Mobile.Core.Services.Authentication;
using Timer = System.Timers.Timer;

namespace Galbera.ServicingPortal.Mobile.Core.Services.GenesisChat
{
    public class ChatManager : IChatManager
    {
        private ChatSession _chatSession;
        private readonly IEventAggregator _eventAggregator;
        private readonly ILogger _logger;
        private readonly ISessionStore _sessionStore;
        /// <summary>
        /// Set while a message pull is running, so overlapping timer ticks skip instead of issuing
        /// parallel requests.
        /// </summary>
        private bool _apiCallInProgress;
        private Timer _timer;
        private readonly IGenesisChatService _genesisChatService;
        /// <summary>
        /// Idle timeout in seconds: the configured minutes times 60. For example, 15 minutes gives
        /// 900 seconds, and the warning fires 60 seconds earlier, at 840.
        /// </summary>
        private readonly double _sessionTimeout = AppConfigurations
                                                                .Instance()
                                                                .GetInt("chatConfig.chatsessionExpireTimeInMinutes") * 60;
        /// <summary>
        /// Set when the one-minute warning has been published, so the warning is raised once per
        /// idle period. Start, end, reconnect and ExtendChatSession clear it.
        /// </summary>
        private bool _userAlertedForSessionTimeout;
        /// <summary>
        /// Timer interval in milliseconds. It is 1000 until a started chat replaces it with the
        /// server's PollWaitSuggestion.
        /// </summary>
        private long _pollingFrequency = 1000;


        public ChatStatus ChatStatus { get; set; }

        public ChatManager(IGenesisChatService genesisChatService,
            IEventAggregator eventAggregator,
            ILogger logger,
            ISessionStore sessionStore)
        {
            _genesisChatService = genesisChatService;
            _logger = logger;
            _sessionStore = sessionStore;
            _eventAggregator = eventAggregator;
            ChatStatus = ChatStatus.NotStarted;
            // Sign-out ends the chat whenever its status shows it was started, including while it
            // is paused.
            _eventAggregator.GetEvent<UserSignoutEvent>().Subscribe(async () =>
            {
                //Check _chatSession is active
                if (ChatStatus != ChatStatus.NotStarted)
                    await EndSessionAsync();
            });
            _userAlertedForSessionTimeout = false;
        }

        /// <summary>
        /// Returns true only when the server answers with both a chat id and a participant id.
        /// Anything else, including a null response, returns false without creating a session.
        /// ChatStatus is left unchanged, so the caller must set the mode that makes ticks pull
        /// messages.
        /// </summary>
        public async Task<bool> StartSessionAsync(string name)
        {
            try
            {
                _userAlertedForSessionTimeout = false;
                var policyId = _sessionStore.UserProfile?.PolicyNumber;
                // If no profile or policy number is loaded, the participant name ends with " : "
                // and nothing after it.
                var model = new StartChatRequestModel()
                {
                    ParticipantName = name + " : " + policyId,
                    TargetName = AppConfigurations.Instance().GetValue($"chatConfig.targetName"),
                    TargetType = AppConfigurations.Instance().GetValue($"chatConfig.TargetType")

                };

                var result = await _genesisChatService.StartChat(model).ConfigureAwait(true);
                if (result?.ChatId != null && result.ParticipantId != null)
                {
                    _chatSession = new ChatSession(result.ParticipantId, DateTime.Now, result.ChatId);
                    _sessionStore.ChatSession = _chatSession;
                    // The server's suggested wait replaces the default before SetupPolling reads
                    // it as the timer interval.
                    _pollingFrequency = result.PollWaitSuggestion;
                    SetupPolling();
                    return true;
                }

                return false;
            }
            catch (Exception e)
            {
                Analytics.Analytics.ReportException(e);
                throw;
            }
        }

        /// <summary>
        /// Prefers the stored session, so a session restored from the store can be exited even if
        /// this instance never started it. The exit request is sent only when a participant id
        /// exists. If that request throws, the clearing steps below are skipped and the exception
        /// is rethrown after logging.
        /// </summary>
        public async Task EndSessionAsync()
        {
            try
            {
                _chatSession = _sessionStore.ChatSession ?? _chatSession;
                _userAlertedForSessionTimeout = false;

                if (!string.IsNullOrEmpty(_chatSession?.ParticipationId))
                    await _genesisChatService.ExitChat(_chatSession?.ParticipationId).ConfigureAwait(true);
                _sessionStore.ChatSession = _chatSession = null;
                StopPolling();
                ChatStatus = ChatStatus.NotStarted;
            }
            catch (Exception e)
            {
                _logger.LogException(e);
                throw;
            }
        }

        /// <summary>
        /// Requires a started session: with no _chatSession the id lookup throws, and the exception
        /// is logged and rethrown. A successful send triggers an immediate pull so the reply can
        /// appear before the next tick.
        /// </summary>
        public async Task<bool> PostNewMessageAsync(string message)
        {
            try
            {
                var messgeModel = new MessageModel()
                {
                    ContentType = "text/plain", //It is only for text mesgaes
                    Message = message
                };
                var messageSent = await _genesisChatService.PostMessage(messgeModel, _chatSession.ParticipationId);

                if (messageSent)
                    await TryPullNewMessageAsync();

                return messageSent;
            }
            catch (Exception e)
            {
                _logger.LogException(e);
                throw;
            }
        }

        /// <summary>
        /// Judged from the stored session, not from ChatStatus, so a paused or disconnected chat
        /// still counts as active.
        /// </summary>
        public bool IsChatSessionActive()
        {
            return _sessionStore.ChatSession != null;
        }

        // ReSharper disable once AssignNullToNotNullAttribute
        private void SetupPolling()
        {
            // Any previous timer is stopped and disposed first so only one timer raises ticks.
            // With AutoReset, the timer fires every _pollingFrequency milliseconds on thread-pool
            // threads until StopPolling.
            _timer?.Stop();
            _timer?.Dispose();
            // ReSharper disable once RedundantCast
            _timer = new Timer((double)_pollingFrequency);
            _timer.Elapsed += PollGenesisChatServer;
            _timer.AutoReset = true;
            _timer.Enabled = true;
        }

        /// <summary>
        /// The timer field is kept after disposal; SetupPolling replaces it when polling resumes.
        /// </summary>
        private void StopPolling()
        {
            _timer?.Stop();
            _timer?.Dispose();
        }

        /// <summary>
        /// Tick handler, where the order of checks matters. Paused or sessionless ticks do nothing.
        /// In interactive mode the activity timestamp is refreshed on every tick, so the idle
        /// timeout never applies. In non-interactive mode the full-timeout check runs before the
        /// warning check, so a session idle past the whole limit, such as after a long gap between
        /// ticks, is ended without a warning.
        /// </summary>
        private async void PollGenesisChatServer(object source, System.Timers.ElapsedEventArgs e)
        {
            if (ChatStatus == ChatStatus.Paused)
                return;

            if (_chatSession == null)
                return;

            if (ChatStatus == ChatStatus.StartedInInteractiveActiveMode)
                _chatSession.LastActivityTimeStamp = DateTime.Now;

            _logger.Log("Tyring to fetch updates for genesis chat server");

            if (ChatStatus == ChatStatus.StartedInNonInteractiveActiveMode)
            {
                if (DateTimeOffset.Now.Subtract(_chatSession.LastActivityTimeStamp).TotalSeconds > _sessionTimeout)
                {
                    //End session
                    try
                    {
                        await EndSessionAsync();
                    }
                    catch (Exception)
                    {
                        // Already logged in EndSessionAsync; retried on the next tick
                    }
                    return;
                }
            }

            if (ChatStatus == ChatStatus.StartedInNonInteractiveActiveMode)
            {
                // Warning window: with a 900-second timeout, the alert fires once idle time passes
                // 840 seconds. Pausing stops further ticks, so the end branch above is reached
                // only if the status is later set back to non-interactive without the timestamp
                // being refreshed.
                if (DateTimeOffset.Now.Subtract(_chatSession.LastActivityTimeStamp).TotalSeconds >
                    (_sessionTimeout - 60) && !_userAlertedForSessionTimeout)
                {
                    _userAlertedForSessionTimeout = true;
                    ChatStatus = ChatStatus.Paused;
                    _eventAggregator.GetEvent<ChatSessionTimeoutEvent>().Publish();
                    return;
                }
            }

            if (_apiCallInProgress)
            {
                _logger.Log($"Already genesis pull message api is in progress.. ");
                return;
            }

            await TryPullNewMessageAsync();
        }

        /// <summary>
        /// Exceptions are reported and swallowed, so neither the timer nor PostNewMessageAsync sees
        /// pull failures. The finally block clears the in-progress flag on every path.
        /// </summary>
        private async Task TryPullNewMessageAsync()
        {
            try
            {
                if (_chatSession?.ParticipationId == null) return;

                _apiCallInProgress = true;

                var result = await _genesisChatService.GetMessages(_chatSession.ParticipationId);
                // A null result skips this block. New messages are appended to the session and
                // saved before listeners are told. The general update event always carries the
                // result, while the new-message event is raised only in non-interactive mode.
                if (result?.MessageList.Count > 0)
                {
                    _chatSession?.NewMessageRecieved(result.MessageList);
                    //Also save it in prefrence
                    _sessionStore.ChatSession = _chatSession;
                    _eventAggregator.GetEvent<TryingFetchUpdatedResponse>().Publish(result);
                    if (ChatStatus == ChatStatus.StartedInNonInteractiveActiveMode)
                        _eventAggregator.GetEvent<NewChatMessageAvailableEvent>().Publish();
                }

                _apiCallInProgress = false;
            }
            catch (Exception e)
            {
                Analytics.Analytics.ReportException(e);
            }
            finally
            {
                _apiCallInProgress = false;
            }
        }

        /// <summary>
        /// Reads from the store, so it returns null when no session is saved.
        /// </summary>
        public List<Message> GetSavedMessages()
        {
            return _sessionStore.ChatSession?.Messages;
        }

        /// <summary>
        /// Only a started chat is paused. The session stays in the store so ReConnectSessionAsync
        /// can resume it.
        /// </summary>
        public void DisConnectSession()
        {
            if (ChatStatus == ChatStatus.StartedInInteractiveActiveMode ||
                ChatStatus == ChatStatus.StartedInNonInteractiveActiveMode)
            {
                StopPolling();
                ChatStatus = ChatStatus.Paused;
            }
        }

        /// <summary>
        /// Restores the stored session, asks the server to reconnect and restarts polling whatever
        /// the reconnect result. The null and empty-id checks only report to analytics and do not
        /// return, so execution continues; any exception is reported and turned into false.
        /// ChatStatus is not changed here, so after DisConnectSession it stays Paused until the
        /// caller sets a started mode.
        /// </summary>
        public async Task<bool> ReConnectSessionAsync()
        {
            _chatSession = _sessionStore.ChatSession;
            try
            {
                if (_chatSession == null)
                    Analytics.Analytics.ReportException(new CustomSAException("Can not start chat previous session!"));

                if (string.IsNullOrEmpty(_chatSession.ChatId) || string.IsNullOrEmpty(_chatSession.ParticipationId))
                    Analytics.Analytics.ReportException(new CustomSAException("Can not start chat previous session!"));

                _userAlertedForSessionTimeout = false;
                //Send a reconnect request
                var reconnectData = new ReconnectChatModel
                {
                    ChatId = _chatSession.ChatId,
                    ParticipantId = _chatSession.ParticipationId,
                };
                var reconnectChat = await _genesisChatService.ReconnectChat(reconnectData);

                //Update chat Status
                _chatSession.LastActivityTimeStamp = DateTime.Now;
                // The timestamp refresh above restarts the idle countdown from the reconnect, and
                // the store is updated to hold the refreshed session.
                _sessionStore.ChatSession = _chatSession;
                SetupPolling();
                return reconnectChat;
            }
            catch (Exception e)
            {
                Analytics.Analytics.ReportException(e, false);
                return false;
            }
        }

        /// <summary>
        /// Keeps a non-interactive chat alive by restarting the idle countdown and re-arming the
        /// warning. It does not move the status out of Paused, and it needs a non-null
        /// _chatSession.
        /// </summary>
        public void ExtendChatSession()
        {
            _chatSession.LastActivityTimeStamp = DateTime.Now;
            _userAlertedForSessionTimeout = false;
        }
    }
}
