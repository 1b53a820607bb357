/*
 * Base view model for the app's pages. It pulls shared services from the app container, exposes
 * bindable page state (title, busy, offline, chat icon) and the back, chat and menu commands. From
 * construction until Destroy it tracks network changes. While a page is visible it listens for
 * app-wide chat, payment and sign-in events: it subscribes in OnAppearing and unsubscribes in
 * OnDisappearing. A static flag shared by every instance lets only one payment-error or
 * chat-timeout dialog be open at a time.
 */
namespace Galbera.ServicingPortal.Mobile.Core.ViewModels
{
    using System;
    using System.Threading.Tasks;
    using Prism.AppModel;
    using Prism.Commands;
    using Prism.Events;
    using Prism.Ioc;
    using Prism.Mvvm;
    using Prism.Navigation;
    using Prism.Services.Dialogs;
    using Galbera.ServicingPortal.Mobile.Core.Core.Commands;
    using Galbera.ServicingPortal.Mobile.Core.Core.Events;
    using Galbera.ServicingPortal.Mobile.Core.Core.Loggers;
    using Galbera.ServicingPortal.Mobile.Core.Enums;
    using Galbera.ServicingPortal.Mobile.Core.Helpers;
    using Galbera.ServicingPortal.Mobile.Core.Services.Analytics;
    using Galbera.ServicingPortal.Mobile.Core.Services.GenesisChat;
    using Galbera.ServicingPortal.Mobile.Core.Services.ViewStoreRefresh;
    using Galbera.ServicingPortal.Mobile.Core.ViewModels.Authentication;
    using Galbera.ServicingPortal.Mobile.Core.ViewModels.BillingPayements;
    using Galbera.ServicingPortal.Mobile.Core.Views;
    using Xamarin.Essentials;
    using Xamarin.Essentials.Interfaces;
    using Xamarin.Forms;

    public class BaseViewModel : BindableBase, INavigationAware, INavigatedAware, Prism.Navigation.IDestructible, IPageLifecycleAware
    {
        protected readonly ILogger Logger;

        protected readonly IDialogService DialogService;

        protected readonly IEventAggregator EventAggregator;

        protected readonly INavigationService NavigationService;

        protected readonly IChatManager ChatManager;

        protected readonly IConnectivity ConnectivityService;

        protected readonly IAccessibilityManager AccessibilityManager;

        /// <summary>
        /// Static, so it is shared by all view models. It is set before a payment-error or
        /// chat-timeout dialog is shown and cleared only when that dialog's ok action runs. Until
        /// then, further dialogs of those two kinds are skipped.
        /// </summary>
        private static bool IsModelPresent = false;

        /// <summary>
        /// Per instance. NewChatMessageAvailable sets it and OpenChatPressed clears it. OnAppearing
        /// reads it to choose ChatIcon.
        /// </summary>
        private bool IsNewChatMessageAvailable = false;

        private bool _isBusy;

        private bool _isOffline;

        private string _chatIcon;

        private string _title = string.Empty;

        public string Title
        {
            get => _title;
            set => SetProperty(ref _title, value);
        }

        public bool IsBusy
        {
            get => _isBusy;
            set => SetProperty(ref _isBusy, value);
        }

        public bool IsOffline
        {
            get => _isOffline;
            set => SetProperty(ref _isOffline, value);
        }

        public string ChatIcon
        {
            get => _chatIcon;
            set => SetProperty(ref _chatIcon, value);
        }

        public virtual CustomCommand OnBackPressedCommand { get; protected set; }

        public virtual CustomCommand OpenChatCommand { get; protected set; }

        public virtual CustomCommand MenuToggleCommand { get; protected set; }

        public BaseViewModel(
            INavigationService navigationService,
            IDialogService dialogService,
            ILogger logger)
        {
            Logger = logger;
            DialogService = dialogService;
            NavigationService = navigationService;
            // These casts need the app to be a Prism.DryIoc.PrismApplication; any other
            // Application subclass makes the constructor throw.
            EventAggregator = ((Prism.DryIoc.PrismApplication)Application.Current).Container.Resolve<IEventAggregator>();
            ChatManager = ((Prism.DryIoc.PrismApplication)Application.Current).Container.Resolve<IChatManager>();
            ConnectivityService = ((Prism.DryIoc.PrismApplication)Application.Current).Container.Resolve<IConnectivity>();
            AccessibilityManager = ((Prism.DryIoc.PrismApplication)Application.Current).Container.Resolve<IAccessibilityManager>();

            OnBackPressedCommand = new CustomCommand(async () =>
            {
                await OnBackPressed();
            });

            OpenChatCommand = new CustomCommand(async () =>
            {
                await OpenChatPressed();
            });

            MenuToggleCommand = new CustomCommand(() =>
            {
                MenuTogglePressed();
            });

            // Any access level other than NetworkAccess.Internet, such as Local or
            // ConstrainedInternet, counts as offline.
            IsOffline = ConnectivityService.NetworkAccess != NetworkAccess.Internet;
            // This handler stays attached for the instance's lifetime until Destroy removes it.
            ConnectivityService.ConnectivityChanged += ConnectivityChanged;
        }

        protected virtual void ConnectivityChanged(object sender, ConnectivityChangedEventArgs e)
        {
            IsOffline = e.NetworkAccess != NetworkAccess.Internet;
        }

        /// <summary>
        /// When offline, it shows the connection-lost dialog and returns true so the caller can
        /// stop. When online, it returns false and shows nothing.
        /// </summary>
        protected virtual bool CheckAndAlertIfNoInternetConnection()
        {
            if (IsOffline)
            {
                DialogService.ShowDialog("DialogWithOneButtonView", new DialogParameters
                {
                    { "title", Resources.Resx.AppResources.Connection_Lost_Dialog_Title },
                    { "message", Resources.Resx.AppResources.Connection_Lost_Dialog_Description },
                    { "okButton", Resources.Resx.AppResources.Connection_Lost_Dialog_Button }
                });
                return true;
            }

            return false;
        }

        protected virtual async Task OnBackPressed()
        {
            await NavigationService.GoBackAsync();
        }

        protected virtual async Task OpenChatPressed()
        {
            Analytics.TrackButtonTap("menu", "Hamberger Menu", null, true);
            // Only ChatStatus.NotStarted leads to StartChatView; every other status opens the
            // existing ChatView.
            var nextView = ChatManager.ChatStatus == ChatStatus.NotStarted ? "StartChatView" : "ChatView";

            await NavigationService.NavigateAsync(nextView);
            // The flag is cleared only after navigation completes. ChatIcon is not changed here
            // and is recomputed on the next OnAppearing.
            IsNewChatMessageAvailable = false;
        }

        protected virtual void MenuTogglePressed()
        {
            // Publishes the parameterless PubSubEvent. Whatever subscribes to it does the actual
            // toggling.
            EventAggregator.GetEvent<PubSubEvent>().Publish();
        }

        public virtual void OnNavigatedFrom(INavigationParameters parameters)
        {
        }

        public virtual void OnNavigatedTo(INavigationParameters parameters)
        {
        }

        /// <summary>
        /// Detaches the connectivity handler added in the constructor. Without this, the
        /// static-lifetime Connectivity event would keep calling into a discarded view model.
        /// </summary>
        public void Destroy()
        {
            ConnectivityService.ConnectivityChanged -= ConnectivityChanged;
        }

        public virtual void OnAppearing()
        {
            // The page title is sent as both view names.
            Analytics.TrackViewChange(_title, _title, null, false);
            // This is an exact type check, so only MenuViewModel itself skips these subscriptions.
            // Each appearance adds subscriptions that OnDisappearing removes, keeping one set of
            // handlers per visible page.
            if (GetType() != typeof(MenuViewModel))
            {
                EventAggregator.GetEvent<ChatSessionTimeoutEvent>().Subscribe(ShowChatSessionTimeOutAlert, ThreadOption.UIThread);
                EventAggregator.GetEvent<NewChatMessageAvailableEvent>().Subscribe(NewChatMessageAvailable, ThreadOption.UIThread);
                EventAggregator.GetEvent<PaymentProcessingEvent>().Subscribe(PaymentProccesingEvent, ThreadOption.UIThread);
                EventAggregator.GetEvent<CAUserSignedInEvent>().Subscribe(CAUserSignedIn, ThreadOption.UIThread);
            }

            // Restores the active icon if a message arrived while this instance was hidden, since
            // NewChatMessageAvailable only changes the icon of a subscribed page.
            ChatIcon = IsNewChatMessageAvailable ? "icon_chat_active" : "icon_chat";
        }

        public virtual void OnDisappearing()
        {
            EventAggregator.GetEvent<ChatSessionTimeoutEvent>().Unsubscribe(ShowChatSessionTimeOutAlert);
            EventAggregator.GetEvent<NewChatMessageAvailableEvent>().Unsubscribe(NewChatMessageAvailable);
            EventAggregator.GetEvent<PaymentProcessingEvent>().Unsubscribe(PaymentProccesingEvent);
            EventAggregator.GetEvent<CAUserSignedInEvent>().Unsubscribe(CAUserSignedIn);
        }

        private void NewChatMessageAvailable()
        {
            IsNewChatMessageAvailable = true;
            ChatIcon = "icon_chat_active";
        }

        /// <summary>
        /// Reports an exception to analytics as a marker, stops the view store refresh manager,
        /// then navigates to an absolute path. The leading "/" resets the Prism navigation stack,
        /// so the user cannot go back.
        /// </summary>
        private async void CAUserSignedIn()
        {
            Analytics.ReportException(new Exception("CA User Signed In"), true);
            ((Prism.DryIoc.PrismApplication)Application.Current).Container.Resolve<IViewStoreRefreshManager>().Stop();
            await NavigationService.NavigateAsync("/CaUserCancelledPolicyBlockView");
        }

        protected virtual void PaymentProccesingEvent(string paymentErrror)
        {
            // These four exact types ignore payment results. Their own pages presumably handle
            // payment outcomes, but nothing here shows it; the check simply returns early for
            // them.
            if (GetType() == typeof(ConfirmPaymentViewModel) ||
               GetType() == typeof(ConfirmPaymentViaCheckingAccountViewModel) ||
               GetType() == typeof(MenuViewModel) ||
               GetType() == typeof(SignInViewModel))
            {
                return;
            }
            else
            {
                // A null or empty message means success and is only logged. Any other text becomes
                // the body of an error dialog.
                if (!string.IsNullOrEmpty(paymentErrror))
                {
                    Logger.Log("Payment Failure...", null);
                    // If another guarded dialog is already open, this error is dropped, not
                    // queued.
                    if (!IsModelPresent)
                    {
                        IsModelPresent = true;
                        void okAction()
                        {
                            // Clears the shared flag when the user taps Ok, allowing the next
                            // guarded dialog.
                            IsModelPresent = false;
                        }
                        DialogService.ShowDialog("DialogWithOneButtonView", new DialogParameters
                        {
                            { "title", "Error!" },
                            { "message", paymentErrror },
                            { "okButton", "Ok" },
                             { "okAction", (Action)okAction },
                        });
                    }
                }
                else
                {
                    Logger.Log("Payment Succeed...", null);
                }
            }
        }

        private void ShowChatSessionTimeOutAlert()
        {
            // Uses the same shared gate as payment errors. A timeout arriving while such a dialog
            // is open is not shown.
            if (!IsModelPresent)
            {
                IsModelPresent = true;
                void okAction()
                {
                    // Tapping Ok sets the chat status and clears the shared flag through
                    // SessionEndConfirmation.
                    SessionEndConfirmation();
                }

                DialogService.ShowDialog("DialogWithOneButtonView", new DialogParameters
                {
                    { "title", "Chat Session Timeout Alert." },
                    { "message", "The chat session will be terminated within a minute" },
                    { "okButton", "Ok" },
                      { "okAction", (Action)okAction }
                });
            }
        }

        private void SessionEndConfirmation()
        {
            // A ChatViewModel puts the session in interactive mode; any other page chooses
            // non-interactive mode. For example, a timeout acknowledged on the billing page yields
            // StartedInNonInteractiveActiveMode.
            if (this.GetType() == typeof(ChatViewModel))
            {
                ChatManager.ChatStatus = ChatStatus.StartedInInteractiveActiveMode;
            }
            else
            {
                ChatManager.ChatStatus = ChatStatus.StartedInNonInteractiveActiveMode;
            }

            IsModelPresent = false;
        }

        protected virtual async Task EndChatSessionAsync()
        {
            await ChatManager.EndSessionAsync();
        }

        /// <summary>
        /// Only sets the status on ChatManager; no session call is made here.
        /// </summary>
        protected virtual void ResumeChatSession(ChatStatus chatStatus)
        {
            ChatManager.ChatStatus = chatStatus;
        }

        /// <summary>
        /// Does not check or set IsModelPresent, so this alert can appear even while a guarded
        /// dialog is open.
        /// </summary>
        protected void ShowErrorAlert(string message)
        {
            var dialogParams = new DialogParameters
            {
                { "title", "Error!" },
                { "message", message },
                { "okButton", "Ok" }
            };

            DialogService.ShowDialog("DialogWithOneButtonView", dialogParams, null);
        }
    }
}
