/*
 * Gives the terms and conditions screen its page title and otherwise relies entirely on
 * BaseViewModel for navigation, dialogs and logging.
 */
using Prism.Navigation;
using Prism.Services.Dialogs;
using Galbera.ServicingPortal.Mobile.Core.Core.Loggers;
using Galbera.ServicingPortal.Mobile.Core.Resources.Resx;
using Galbera.ServicingPortal.Mobile.Core.Services.Analytics;

namespace Galbera.ServicingPortal.Mobile.Core.ViewModels
{
    public class TermsAndConditionsViewModel : BaseViewModel
    {
        public TermsAndConditionsViewModel(INavigationService navigationService, IDialogService dialogService, ILogger logger)
            : base(navigationService, dialogService, logger)
        {
            Title = "Terms And Conditions";
        }
    }


}
