/*
 * Supplies the URL, title and session token to a web page view. The token is copied from the
 * session store once, in the constructor, so later token changes are not seen by this instance.
 * Url and Title come from the "Url" and "Title" navigation parameters. Going back starts a
 * view-store refresh without awaiting it and then performs the base back action.
 */
using System.Threading.Tasks;
using MvvmHelpers;
using Prism.Ioc;
using Prism.Navigation;
using Prism.Services.Dialogs;
using Galbera.ServicingPortal.Mobile.Core.Core.Loggers;
using Galbera.ServicingPortal.Mobile.Core.Services.Authentication;
using Galbera.ServicingPortal.Mobile.Core.Services.ViewStoreRefresh;

namespace Galbera.ServicingPortal.Mobile.Core.ViewModels
{
    public class CustomWebViewModel : BaseViewModel
    {
        private string _ssoToken;
        private string _url;

        public string SSOToken
        {
            get => _ssoToken;
            private set => SetProperty(ref _ssoToken, value);
        }

        public string Url
        {
            get => _url;
            private set => SetProperty(ref _url, value);
        }

        public CustomWebViewModel(INavigationService navigationService, IDialogService dialogService, ILogger logger,
            ISessionStore sessionStore)
            : base(navigationService, dialogService, logger)
        {
            SSOToken = sessionStore.AccessToken;
            Title = "";
        }

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);

            // The "as" casts give null for any value that is not a string.
            Url = parameters["Url"] as string;
            Title = parameters["Title"] as string;
        }

        protected override Task OnBackPressed()
        {
            ((Prism.DryIoc.PrismApplication)Xamarin.Forms.Application.Current).Container.Resolve<IViewStoreRefreshManager>().InitiateViewStoreAsync()
                .SafeFireAndForget();
            return base.OnBackPressed();
        }
    }
}
