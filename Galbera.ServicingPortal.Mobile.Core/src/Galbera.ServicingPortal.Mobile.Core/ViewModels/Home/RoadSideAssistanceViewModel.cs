/*
 * Backs the roadside assistance screen. The constructor fills a fixed three-item carousel of icon
 * name, title and description, sets the page title, hides the back button and wires a command that
 * opens the phone dialer. OnAppearing logs an analytics event each time the page shows, and
 * OnNavigatedTo can turn the back button on from a navigation parameter. CarouselItem is the plain
 * data holder that each carousel entry binds to.
 */
namespace Galbera.ServicingPortal.Mobile.Core.ViewModels
{
    using System;
    using System.Collections.ObjectModel;
    using Prism.Navigation;
    using Prism.Services.Dialogs;
    using Galbera.ServicingPortal.Mobile.Core.Core.Loggers;
    using Galbera.ServicingPortal.Mobile.Core.Core.Commands;
    using Galbera.ServicingPortal.Mobile.Core.Resources.Resx;
    using Galbera.ServicingPortal.Mobile.Core.Services.Analytics;
    using Xamarin.Essentials.Interfaces;
    using Prism.Navigation.Xaml;

    public class RoadSideAssistanceViewModel : BaseViewModel
    {
        /// <summary>
        /// Backing field for ItemSource. It is filled once in the constructor and never changed
        /// afterwards in this class.
        /// </summary>
        private ObservableCollection<CarouselItem> itemSource;
        private readonly IPhoneDialer _phoneDialer;
        private bool _isBackButtonVisible;
        public CustomCommand OpenDialPadCommand { get; private set; }

        public ObservableCollection<CarouselItem> ItemSource
        {
            get => itemSource;
            set => SetProperty(ref itemSource, value);
        }

        public bool IsBackButtonVisible
        {
            get { return _isBackButtonVisible; }
            set { SetProperty(ref _isBackButtonVisible, value); }
        }

        public RoadSideAssistanceViewModel(INavigationService navigationService, IDialogService dialogService, ILogger logger, IPhoneDialer phoneDialer)
          : base(navigationService, dialogService, logger)
        {
            _phoneDialer = phoneDialer;

            ItemSource = new ObservableCollection<CarouselItem>();
            ItemSource.Add(new CarouselItem()
            {
                ImageSource = "icon_car",
                Title = "Roadside Assistance",
                Description = "When Roadside Assistance coverage is purchased, authorized service representatives may provide the following 24/7 emergency roadside services to the insured vehicle."
            });
            ItemSource.Add(new CarouselItem()
            {
                ImageSource = "icon_truck",
                Title = "Service Details",
                Description = "Towing, winching, changing of a flat tire, lock out, jumping a dead battery, fluid delivery (insured is responsible for cost of fluid), and informational hotline."
            });
            ItemSource.Add(new CarouselItem()
            {
                ImageSource = "icon_how_often",
                Title = "How often can I use this service?",
                Description = "Services may be used two (2) times per policy period. Rates vary depending on the vehicle(s) age.\n\nIf you have used this service more than twice, or if you do not have roadside coverage, you will be responsible for the cost of services."
            });
            // The command wraps OpenDialPad, so every tap logs analytics first and then tries to
            // dial.
            OpenDialPadCommand = new CustomCommand(() => OpenDialPad());
            // Hidden by default; OnNavigatedTo turns it on only when the caller passes the flag.
            IsBackButtonVisible = false;
            Title = "Roadside Assistance";
        }

        public override void OnAppearing()
        {
            base.OnAppearing();
            Analytics.TrackButtonTap("Home_Roadside", "Home", null, true);
        }

        private void OpenDialPad()
        {
            // The tap is tracked before dialing, so it is recorded even when the dialer then
            // fails.
            Analytics.TrackButtonTap("Call Roadside Assistance", "", null, false);
            // Any exception from the dialer is reported to analytics rather than thrown out of the
            // command.
            try
            {
                _phoneDialer.Open(AppResources.Phone_Number_Value);
            }
            catch (Exception e)
            {
                Analytics.ReportException(e, true);
            }
        }

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            // Without the key, the visibility keeps its current value. With it, Convert.ToBoolean
            // gives true for a bool true or the string "true" in any case, gives false for null,
            // and throws FormatException for any other string.
            if (parameters != null && parameters.ContainsKey("NavigationScreenName"))
            {
                IsBackButtonVisible = Convert.ToBoolean(parameters["NavigationScreenName"]);
            }
        }
    }

    /// <summary>
    /// Plain data for one carousel card. ImageSource holds an icon name such as "icon_car", not a
    /// loaded image.
    /// </summary>
    public class CarouselItem
    {
        public string ImageSource { get; set; }
        public string Title { get; set; }
        public string Description { get; set; }
    }
}
