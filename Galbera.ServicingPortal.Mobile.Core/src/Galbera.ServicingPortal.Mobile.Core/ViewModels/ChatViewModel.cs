/*
 * Drives a chat screen. It holds the message list, sends typed text through ChatManager and adds
 * incoming messages to the list. Messages arrive through TryUpdatedResponse, and through
 * ChatManager's saved messages when the screen appears in the non-interactive or paused state.
 * Both paths drop messages whose RealValue is null, sort by Timestamp and publish
 * ListViewAutoScrollEvent. ChatStatus is shared with ChatManager: appearing sets it to
 * interactive, leaving resumes it as non-interactive, and ending the chat or losing connectivity
 * ends the session and returns to the root page. Tapping a message that looks like a URL shows a
 * confirmation dialog before the link is opened in the external browser.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using MvvmHelpers;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services.Dialogs;
using Galbera.ServicingPortal.Mobile.Core.Core.APIClient.Interface;
using Galbera.ServicingPortal.Mobile.Core.Core.Commands;
using Galbera.ServicingPortal.Mobile.Core.Core.Events;
using Galbera.ServicingPortal.Mobile.Core.Core.Loggers;
using Galbera.ServicingPortal.Mobile.Core.Enums;
using Galbera.ServicingPortal.Mobile.Core.Models;
using Galbera.ServicingPortal.Mobile.Core.Resources.Resx;
using Galbera.ServicingPortal.Mobile.Core.Services.Analytics;
using Galbera.ServicingPortal.Mobile.Core.Services.Keyboard;
using Xamarin.Essentials;
using Xamarin.Essentials.Interfaces;
using Xamarin.Forms;

namespace Galbera.ServicingPortal.Mobile.Core.ViewModels
{
    public class ChatViewModel : BaseLazyUpdateViewModel<ChatMessagesModel>
    {
        private readonly IKeyboardService _keyboardService;
        private readonly IBrowser _browser;
        string _outgoingText;
        /// <summary>
        /// Holds the text of the last tapped message. NavigateExternalBrowser reads it later, when
        /// the dialog's OK callback runs.
        /// </summary>
        public string hyperlink;
        /// <summary>
        /// These callbacks are wrapped in Action so the dialogs can invoke them. The async work
        /// behind each one runs without the dialog awaiting it.
        /// </summary>
        private readonly Action _okAction;
        private readonly Action _chatOkSession;
        private readonly Action _cancelAction;
        private readonly Action _chatCancelSession;
        private readonly Action _neutralAction;
        public ObservableRangeCollection<Message> Messages { get; }
        public string OutgoingText
        {
            get => _outgoingText;
            set
            {
                // The two send-button properties are computed from OutgoingText, so they get
                // change notifications here whenever the text changes.
                SetProperty(ref _outgoingText, value);
                RaisePropertyChanged(nameof(SendButtonEnabled));
                RaisePropertyChanged(nameof(SendButtonImageSource));
            }
        }

        /// <summary>
        /// Whitespace-only text counts as empty. For example, "  " disables the button and selects
        /// the disabled icon.
        /// </summary>
        public bool SendButtonEnabled => !string.IsNullOrWhiteSpace(OutgoingText);
        public string SendButtonImageSource => SendButtonEnabled ? "icon_send_message" : "icon_send_message_disabled";
        public CustomCommand SendCommand { get; set; }
        public DelegateCommand<object> MessageCommand { get; private set; }

        public ChatViewModel(
            INavigationService navigationService,
            IDialogService dialogService,
            ILogger logger,
            IKeyboardService keyboardService,
            IBrowser browser) : base(navigationService, dialogService, logger)
        {
            _keyboardService = keyboardService;
            _browser = browser;

            Messages = new ObservableRangeCollection<Message>();

            SendCommand = new CustomCommand(async () =>
            {
                await SendMessageAsync();
            });

            MessageCommand = new DelegateCommand<object>(async (messageInfo) =>
            {
                await MessageDetailsAsync(messageInfo);
            });

            Title = "Chat Screen";
            _okAction = new Action(async () => await ExitChat());
            _chatOkSession = new Action(async () => await NavigateExternalBrowser());
            _chatCancelSession = new Action(async () => await StayOnChat());
            _cancelAction = new Action(async () => await KeepChatActive());
            hyperlink = string.Empty;
            _neutralAction = new Action(ReturnToChat);
        }


        protected override void TryUpdatedResponse(IResponseModel obj)
        {
            base.TryUpdatedResponse(obj);

            var responseModel = obj as ChatMessagesModel;

            // Only messages with a RealValue are kept, ordered oldest first by Timestamp.
            var getNewMessages = responseModel?.MessageList?.Where(m => m.RealValue != null)?.OrderBy(m => m.Timestamp)?.ToList();

            // AddRange appends rather than replaces, so messages loaded in OnAppearing stay in
            // place and the list grows with each response.
            Messages.AddRange(getNewMessages, NotifyCollectionChangedAction.Add);
            EventAggregator.GetEvent<ListViewAutoScrollEvent>().Publish();

            // This clears the busy state that OnAppearing leaves set when it does not load saved
            // messages.
            IsBusy = false;
        }
        protected override void ConnectivityChanged(object sender, ConnectivityChangedEventArgs e)
        {
            base.ConnectivityChanged(sender, e);

            // The session is ended only when the check reports that there is no connection.
            if (CheckAndAlertIfNoInternetConnection())
            {
                // Ending the session is not awaited, so leaving the screen is not held up by it.
                EndChatSessionAsync().SafeFireAndForget();
                //End Chat when there's no internet coverage
                Device.BeginInvokeOnMainThread(() => NavigationService.GoBackToRootAsync());
            }
        }

        async Task SendMessageAsync()
        {

            // The keyboard is hidden even when the text is blank and nothing is sent.
            _keyboardService.HideKeyboard();

            if (!string.IsNullOrWhiteSpace(OutgoingText))
            {
                try
                {
                    IsBusy = true;
                    //Send Message
                    await ChatManager.PostNewMessageAsync(OutgoingText);

                    // Clearing through the property setter also disables the send button and
                    // switches its icon. On failure this line is skipped, so the text stays in the
                    // box.
                    OutgoingText = string.Empty;

                    EventAggregator.GetEvent<ListViewAutoScrollEvent>().Publish();
                    IsBusy = false;

                }
                catch (Exception ex)
                {
                    IsBusy = false;
                    Analytics.ReportException(ex);
                }


            }
        }
        //Information of the message sent
        async Task MessageDetailsAsync(object message)
        {
            // The parameter is expected to be the list view's tap event args. Anything else is
            // ignored.
            var item = message as ItemTappedEventArgs;
            if (item != null)
            {
                var msg = item?.Item as Message;
                if (msg != null)
                {
                    hyperlink = msg?.RealValue;
                    // Accepts an optional http or https prefix, a host containing at least one
                    // dot, and further URL characters, with no spaces. For example,
                    // "example.com/a" matches and "hello world" does not.
                    Regex pattern = new Regex(@"^(?:http(s)?:\/\/)?[\w.-]+(?:\.[\w\.-]+)+[\w\-\._~:/?#[\]@!\$&'\(\)\*\+,;=.]+$", RegexOptions.IgnoreCase | RegexOptions.Compiled);
                    if (pattern.IsMatch(hyperlink))
                    {
                        // Only the confirmation is shown here. The link is opened by
                        // _chatOkSession, and _chatCancelSession leaves the chat as it is.
                        DialogService.ShowDialog(nameof(Views.Templates.DialogView), new DialogParameters
                                {
                                    { "title", AppResources.Are_you_sure},
                                    { "message", AppResources.Chat_Hyperlink_Message},
                                    { "cancelButton", "Keep active" },
                                    { "okButton", "End Chat" },
                                    { "cancelAction",  _chatCancelSession },
                                    { "okAction", _chatOkSession }
                        });
                    }
                }

            }
        }
        //Send the link to external browser
        private async Task NavigateExternalBrowser()
        {

            try
            {
                if (!CheckURLValid(hyperlink))
                {
                    hyperlink = "http://" + hyperlink;
                    await _browser.OpenAsync(hyperlink, BrowserLaunchMode.External);
                }
                else
                    await _browser.OpenAsync(hyperlink, BrowserLaunchMode.External);

            }
            catch (Exception ex)
            {
                // Browser failures are reported and do not leave the chat screen.
                Analytics.ReportException(ex);
            }
        }

        //Clicked on Cancel button e.g. Keep active - option 
        private async Task StayOnChat()
        {
            //Since the chat is already active function is empty.
        }

        public static bool CheckURLValid(string source) => Uri.TryCreate(source, UriKind.Absolute, out Uri uriResult)
               && (uriResult.Scheme == Uri.UriSchemeHttp || uriResult.Scheme == Uri.UriSchemeHttps);

        //View is Showned
        public override async void OnAppearing()
        {
            base.OnAppearing();

            // When this app flag is set, the session check below runs 2000 ms later than usual.
            if (App.ChatSessionDeactiveWhenAppResumes)
            {
                await Task.Delay(2000);
            }
            if (!ChatManager.IsChatSessionActive())
            {
                // With no active session the screen is left at once, and the busy state is never
                // set.
                Device.BeginInvokeOnMainThread(() => NavigationService.GoBackToRootAsync());
                return;
            }

            IsBusy = true;
            //Load past messages
            if (ChatManager.ChatStatus == ChatStatus.StartedInNonInteractiveActiveMode
                || ChatManager.ChatStatus == ChatStatus.Paused)
            {
                // Clearing first keeps saved messages from being added twice to those already
                // shown. IsBusy is cleared only in this branch, otherwise TryUpdatedResponse
                // clears it later.
                Messages.Clear();
                var storedMessages = ChatManager.GetSavedMessages()?
                    .Where(m => m.RealValue != null)
                    .OrderBy(m => m.Timestamp)?.ToList();
                if (storedMessages != null)
                {

                    Messages.AddRange(storedMessages, NotifyCollectionChangedAction.Add);

                }
                IsBusy = false;
            }
            EventAggregator.GetEvent<ListViewAutoScrollEvent>().Publish();
            // Set last, so OnDisappearing finds the interactive state and moves it back to
            // non-interactive.
            ChatManager.ChatStatus = ChatStatus.StartedInInteractiveActiveMode;
        }
        //Clicked hard back button
        protected override async Task OnBackPressed()
        {

            // End Chat runs _okAction, which ends the session. Keep active runs _cancelAction,
            // which keeps the session in non-interactive mode and goes to the root page. The
            // neutral choice restores interactive mode and stays on the screen.
            DialogService.ShowDialog(nameof(Views.Templates.EndChatDialogView), new DialogParameters
                          {
                                    { "title", "End Chat?" },
                                    { "message", "You can keep this chat active while you browse the app." },
                                    { "cancelButton", "Keep active" },
                                    { "okButton", "End Chat" },
                                    { "okAction", _okAction },
                                    { "cancelAction" , _cancelAction },
                                    { "neutralAction" , _neutralAction }
                      });
        }
        //Clicked End Chat option on Dialog
        private async Task ExitChat()
        {
            IsBusy = true;
            // The session is ended before navigating away, and the busy state wraps only that
            // step.
            await EndChatSessionAsync();
            IsBusy = false;

            await NavigationService.GoBackToRootAsync();
        }
        //Clicked Yes when prompted if user wants to keep the chat active
        private async Task KeepChatActive()
        {
            // The session stays alive in non-interactive mode while the rest of the app is
            // browsed.
            ResumeChatSession(ChatStatus.StartedInNonInteractiveActiveMode);

            await NavigationService.GoBackToRootAsync();
        }

        public override void OnDisappearing()
        {
            base.OnDisappearing();

            // Only the interactive state is moved back. A status already set to non-interactive or
            // paused is left untouched.
            if (ChatManager.ChatStatus == ChatStatus.StartedInInteractiveActiveMode)
            {
                ResumeChatSession(ChatStatus.StartedInNonInteractiveActiveMode);
            }
        }

        private void ReturnToChat()
        {
            // Closing the dialog this way resumes interactive mode, the same state OnAppearing
            // sets.
            ResumeChatSession(ChatStatus.StartedInInteractiveActiveMode);
        }
    }
}
