/*
 * Backs the start-chat screen, where the user's first name is bound to UserFirstName. The start
 * command stops early when the base helper reports no internet connection. Otherwise it asks
 * ChatManager to open a session with that name and moves to "ChatView" only when that call returns
 * true.
 */
namespace Galbera.ServicingPortal.Mobile.Core.ViewModels
{
    using System;
    using Prism.Navigation;
    using Prism.Services.Dialogs;
    using Galbera.ServicingPortal.Mobile.Core.Core.Commands;
    using Galbera.ServicingPortal.Mobile.Core.Core.Loggers;
    using Galbera.ServicingPortal.Mobile.Core.Services.Analytics;

    public class StartChatViewModel : BaseViewModel
    {
        private string _userFirstName;
        public string UserFirstName
        {
            get => _userFirstName;
            set => SetProperty(ref _userFirstName, value);
        }
        public CustomCommand StartChatCommand { get; private set; }

        public StartChatViewModel(INavigationService navigationService, IDialogService dialogService, ILogger logger)
          : base(navigationService, dialogService, logger)
        {
            // The async lambda lets StartChatAsync run without blocking the command caller.
            StartChatCommand = new CustomCommand(async () => await StartChatAsync());
			Title = "Start Chat Screen";
        }

        private async System.Threading.Tasks.Task StartChatAsync()
        {
            // The helper returns true when there is no connection, and then nothing is started or
            // navigated.
            if (CheckAndAlertIfNoInternetConnection())
            {
                return;
            }
            try
            {
                IsBusy = true;
                // A false result leaves the user on this screen with no further message from this
                // method.
                if (await ChatManager.StartSessionAsync(UserFirstName))
                {
                    await NavigationService.NavigateAsync("ChatView");
                }
                IsBusy = false;
            }
            catch (Exception e)
            {
                // Failures from session start or navigation are reported, not rethrown, so the
                // command never faults.
                Analytics.ReportException(e, true);
            }
            finally
            {
                // The finally block clears IsBusy on every path after the connection check,
                // including exceptions.
                IsBusy = false;
            }
        }
    }
}
