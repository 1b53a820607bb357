/*
 * Shows one driver's details for a policy and offers a way to change them. OnNavigatedTo takes the
 * driver and the policy identifiers from navigation parameters. TryUpdatedResponse, the base
 * class's update hook, refreshes the same display fields from a newer DriverDetail. BindDriverInfo
 * turns the driver's fields into text plus visibility flags, including separator flags between
 * fields. The change command first marks the policy for polling, then picks a dialog, an in-app
 * web page or the system browser by source system; the polling manager is started each time the
 * page appears.
 */
using Prism.Navigation;
using Prism.Services.Dialogs;
using Galbera.ServicingPortal.Mobile.Core.Core.APIClient.Interface;
using Galbera.ServicingPortal.Mobile.Core.Core.Commands;
using Galbera.ServicingPortal.Mobile.Core.Core.Loggers;
using Galbera.ServicingPortal.Mobile.Core.Resources.Resx;
using System;
using System.Linq;
using Galbera.ServicingPortal.Mobile.Core.Models;
using Galbera.ServicingPortal.Mobile.Core.Core.Configurations;
using Xamarin.Essentials.Interfaces;
using Xamarin.Essentials;
using Galbera.ServicingPortal.Mobile.Core.Services.Authentication;
using Galbera.ServicingPortal.Mobile.Core.Services.PollingManager;
using Prism.Ioc;
using Prism.DryIoc;
using Galbera.ServicingPortal.Mobile.Core.Services.Analytics;
using System.Threading.Tasks;
using Galbera.ServicingPortal.Mobile.Core.Core.Events;
using Galbera.ServicingPortal.Mobile.Core.Enums;

namespace Galbera.ServicingPortal.Mobile.Core.ViewModels.Policy.PolicyDetails
{
    public class DriverDetailViewModel : BaseLazyUpdateViewModel<DriverDetail>
    {
        private readonly IPhoneDialer _phoneDialer;
        private readonly ISessionStore _sessionStore;
        private readonly IPollingManager _pollingManager;
        /// <summary>
        /// These four identifiers come from navigation parameters and are read when the user asks
        /// to make changes. Only _policySummaryId is also refreshed by TryUpdatedResponse.
        /// </summary>
        private long _policySummaryId;
        private string _nextLevelMappingId;
        private string _policyNumber;
        private string _policySourceSystem;
        /// <summary>
        /// Contact is stored as a delegate so it can be handed to the dialog under the
        /// contactAction parameter.
        /// </summary>
        private readonly Action _contactAction;

        public CustomCommand MakeDriverChangesCommand { get; private set; }
        public CustomCommand TryAgainDriverDetailsDataCommand { get; private set; }
        public CustomCommand ReturnToHomeCommand { get; private set; }

        private string _driverName;
        public string DriverName
        {
            get { return _driverName; }
            set { SetProperty(ref _driverName, value); }
        }

        private bool _isDrivingNameVisible;
        public bool IsDrivingNameVisible
        {
            get { return _isDrivingNameVisible; }
            set { SetProperty(ref _isDrivingNameVisible, value); }
        }

        private string _driverStatus;
        public string DriverStatus
        {
            get { return _driverStatus; }
            set { SetProperty(ref _driverStatus, value); }
        }

        private bool _isDrivingStatusVisible;
        public bool IsDrivingStatusVisible
        {
            get { return _isDrivingStatusVisible; }
            set { SetProperty(ref _isDrivingStatusVisible, value); }
        }

        private DriverDetail _driverInfo;
        public DriverDetail DriverInfo
        {
            get { return _driverInfo; }
            set { SetProperty(ref _driverInfo, value); }
        }

        private string _socialSecurityNumber;
        public string SocialSecurityNumber
        {
            get { return _socialSecurityNumber; }
            set { SetProperty(ref _socialSecurityNumber, value); }
        }

        private bool _isSSNVisible;
        public bool IsSSNVisible
        {
            get { return _isSSNVisible; }
            set { SetProperty(ref _isSSNVisible, value); }
        }

        private bool _isBoxViewSSNVisible;
        public bool IsBoxViewSSNVisible
        {
            get { return _isBoxViewSSNVisible; }
            set { SetProperty(ref _isBoxViewSSNVisible, value); }
        }

        private string _dateOfBirth;
        public string DateOfBirth
        {
            get { return _dateOfBirth; }
            set { SetProperty(ref _dateOfBirth, value); }
        }

        private bool _isDOBVisible;
        public bool IsDOBVisible
        {
            get { return _isDOBVisible; }
            set { SetProperty(ref _isDOBVisible, value); }
        }

        private bool _isBoxViewDOBVisible;
        public bool IsBoxViewDOBVisible
        {
            get { return _isBoxViewDOBVisible; }
            set { SetProperty(ref _isBoxViewDOBVisible, value); }
        }

        private string _gender;
        public string Gender
        {
            get { return _gender; }
            set { SetProperty(ref _gender, value); }
        }

        private bool _isGenderVisible;
        public bool IsGenderVisible
        {
            get { return _isGenderVisible; }
            set { SetProperty(ref _isGenderVisible, value); }
        }

        private bool _isBoxViewGenderVisible;
        public bool IsBoxViewGenderVisible
        {
            get { return _isBoxViewGenderVisible; }
            set { SetProperty(ref _isBoxViewGenderVisible, value); }
        }

        private string _maritalStatus;
        public string MaritalStatus
        {
            get { return _maritalStatus; }
            set { SetProperty(ref _maritalStatus, value); }
        }

        private bool _isMarriatialStatusVisible;
        public bool IsMarriatialStatusVisible
        {
            get { return _isMarriatialStatusVisible; }
            set { SetProperty(ref _isMarriatialStatusVisible, value); }
        }

        private bool _isBoxViewMarriatialStatusVisible;
        public bool IsBoxViewMarriatialStatusVisible
        {
            get { return _isBoxViewMarriatialStatusVisible; }
            set { SetProperty(ref _isBoxViewMarriatialStatusVisible, value); }
        }

        private string _licenseNumber;
        public string LicenseNumber
        {
            get { return _licenseNumber; }
            set { SetProperty(ref _licenseNumber, value); }
        }

        private bool _isDrivingLicenseVisible;
        public bool IsDrivingLicenseVisible
        {
            get { return _isDrivingLicenseVisible; }
            set { SetProperty(ref _isDrivingLicenseVisible, value); }
        }

        private bool _policyIsActive;
        public bool PolicyIsActive
        {
            get => _policyIsActive;
            set => SetProperty(ref _policyIsActive, value);
        }

        public string DriverDetailsMakeChanges
        {
            get
            {
                // The automation text depends on whether the user is a CA user, and with no
                // profile loaded the user counts as not CA. It is computed on each read, and no
                // change notification is raised for it.
                return (_sessionStore.UserProfile?.IsCaUser ?? false)
                    ? NewAppResources.Driver_Details_Make_Changes_Pop_Up_Automation
                    : NewAppResources.Driver_Details_Make_Changes_Automation;
            }
        }

        public DriverDetailViewModel(INavigationService navigationService, IDialogService dialogService, ILogger logger, IPhoneDialer phoneDialer, IPollingManager pollingManager, ISessionStore sessionStore)
            : base(navigationService, dialogService, logger)
        {
            // The page starts busy, and IsBusy is cleared only at the end of OnNavigatedTo when
            // parameters arrive.
            IsBusy = true;
            Title = "Driver Details";
            _pollingManager = pollingManager;
            _phoneDialer = phoneDialer;
            _sessionStore = sessionStore;
            MakeDriverChangesCommand = new CustomCommand(async () =>
            {
                await GoToWeb();
            });

            TryAgainDriverDetailsDataCommand = new CustomCommand(() =>
            {
                TryAgainDriverDetailsData();
            });

            ReturnToHomeCommand = new CustomCommand(async () =>
            {
                await ReturnToHome();
            });
            _contactAction = Contact;
        }

        private void TryAgainDriverDetailsData()
        {
            // Only logs; nothing is reloaded.
            Logger.Log("Try again...");
        }

        private async Task ReturnToHome()
        {
            // Publishes the home tab event first, then pops to the root page.
            EventAggregator.GetEvent<GoToHomeTabEvent>().Publish();
            await NavigationService.GoBackToRootAsync();
        }

        private async Task GoToWeb()
        {
            // Returns early when offline, and in that case nothing is marked for polling.
            if (CheckAndAlertIfNoInternetConnection()) return;
            // Marks the policy detail for polling before leaving the page, so the request is
            // recorded whichever branch runs below.
            _pollingManager.MarkRequestForPolling(PollingRequest.PolicyDetail, _policySummaryId.ToString(), _nextLevelMappingId);
            // Requires OnNavigatedTo to have set _policySourceSystem, because Equals on a null
            // field throws. The comparison is exact and case-sensitive, so a value differing only
            // in case falls to the final branch.
            if (_policySourceSystem.Equals("PolicyOne"))
            {
                // For this source system no web change is offered. The dialog shows contact
                // details and receives _contactAction so a call can be started.
                DialogService.ShowDialog("DialogWithOneButtonView", new DialogParameters
                {
                    { "title", AppResources.California_Dialog_Title },
                    { "message", AppResources.California_Dialog_Description },
                    { "highlightMessage", AppResources.California_Dialog_Contact_Number },
                    { "contactAction", _contactAction },
                    { "okButton", AppResources.California_Dialog_Dismiss_Button }
                });
            }
            else if (_policySourceSystem.Equals("AutoPilot"))
            {
                // Built by plain concatenation: a configured base B and policy number 123 give
                // Bpolicyinfo&policyNumber=123.
                string url = AppConfigurations.Instance().GetValue("PMExternalLink");
                url += "policyinfo";
                url += "&policyNumber=" + _policyNumber;
                var parameters = new NavigationParameters();
                parameters.Add("Url", url);
                parameters.Add("Title", "Change PolicyInfo");
                // Opens the page modally, passing the URL and title under the keys Url and Title.
                await NavigationService.NavigateAsync("CustomWebView", parameters, useModalNavigation: true);
            }
            else
            {
                var amUrl = AppConfigurations.Instance().GetValue("AMPExternalLink");

                // The browser service is resolved from the Prism container at call time rather
                // than injected. SystemPreferred lets the platform choose its preferred browser
                // presentation.
                await ((PrismApplication)Xamarin.Forms.Application.Current).Container.Resolve<IBrowser>().OpenAsync(amUrl, Xamarin.Essentials.BrowserLaunchMode.SystemPreferred);
            }
        }

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);
            // Fills the page only when at least one parameter is present; with none, every field
            // keeps its default and the page stays busy.
            if (parameters.Keys.Any())
            {
                DriverName = parameters["DriverName"]?.ToString();
                IsDrivingNameVisible = !string.IsNullOrWhiteSpace(DriverName);
                DriverStatus = parameters["DriverStatus"]?.ToString();
                IsDrivingStatusVisible = !string.IsNullOrWhiteSpace(DriverStatus);
                DriverInfo = parameters["DriverInfo"] as DriverDetail;
                // DriverInfo must be set before BindDriverInfo, which reads it.
                BindDriverInfo();
                // Unboxing needs a boxed long, so an int passed as PolicySummaryId throws
                // InvalidCastException. NextLevelMappingId, PolicyNumber and PolicySourceSystem
                // must be non-null, or ToString throws.
                _policySummaryId = (long)parameters["PolicySummaryId"];
                _nextLevelMappingId = parameters["NextLevelMappingId"].ToString();
                _policyNumber = parameters["PolicyNumber"].ToString();
                _policySourceSystem = parameters["PolicySourceSystem"].ToString();
                // Convert.ToBoolean accepts a bool or a "True"/"False" string, and turns null into
                // false.
                PolicyIsActive = Convert.ToBoolean(parameters["PolicyIsActive"]);
                // If any read above throws, this line is skipped and IsBusy stays true.
                IsBusy = false;
            }
        }

        protected override void TryUpdatedResponse(IResponseModel obj)
        {
            // Other response types are ignored.
            if (obj is DriverDetail)
            {
                // The item view model derives the name, status and their visibility flags from the
                // DriverDetail, so the page reuses those rules.
                var driverDetailsItemViewModel = new DriverDetailsItemViewModel(obj as DriverDetail);
                DriverName = driverDetailsItemViewModel.DriverName;
                IsDrivingNameVisible = driverDetailsItemViewModel.IsDriverNameVisible;
                DriverStatus = driverDetailsItemViewModel.DriverStatus;
                IsDrivingStatusVisible = driverDetailsItemViewModel.IsDriverStatusVisible;
                DriverInfo = driverDetailsItemViewModel.Driver;
                BindDriverInfo();
                // Only the summary id is refreshed here; the mapping id, policy number and source
                // system keep their values from navigation.
                _policySummaryId = driverDetailsItemViewModel.PolicySummaryId;
            }
        }

        private void BindDriverInfo()
        {
            // Each field is copied from DriverInfo and shown only when it is not null, empty or
            // whitespace, so a null DriverInfo hides all five.
            SocialSecurityNumber = DriverInfo?.SocialSecurityNumber;
            IsSSNVisible = !string.IsNullOrWhiteSpace(SocialSecurityNumber);
            DateOfBirth = DriverInfo?.DateOfBirth;
            IsDOBVisible = !string.IsNullOrWhiteSpace(DateOfBirth);
            Gender = DriverInfo?.Gender;
            IsGenderVisible = !string.IsNullOrWhiteSpace(Gender);
            MaritalStatus = DriverInfo?.MaritalStatus;
            IsMarriatialStatusVisible = !string.IsNullOrWhiteSpace(MaritalStatus);
            LicenseNumber = DriverInfo?.LicenseNumber;
            IsDrivingLicenseVisible = !string.IsNullOrWhiteSpace(LicenseNumber);

            // a line under a field only when another field follows it
            IsBoxViewMarriatialStatusVisible = IsMarriatialStatusVisible && IsDrivingLicenseVisible;
            IsBoxViewGenderVisible = IsGenderVisible && (IsMarriatialStatusVisible || IsDrivingLicenseVisible);
            IsBoxViewDOBVisible = IsDOBVisible && (IsGenderVisible || IsMarriatialStatusVisible || IsDrivingLicenseVisible);
            // Separator flags must be set after all the field flags, which they read. With SSN and
            // Gender present and the rest blank, the SSN separator shows because Gender follows,
            // while the Gender separator above stays hidden because nothing follows it.
            IsBoxViewSSNVisible = IsSSNVisible && (IsDOBVisible || IsGenderVisible || IsMarriatialStatusVisible || IsDrivingLicenseVisible);
        }

        public override void OnAppearing()
        {
            base.OnAppearing();
            // Start is called each time the page appears.
            _pollingManager.Start();
        }

        private void Contact()
        {
            Analytics.TrackButtonTap("Dialog Contact Button", "");
            try
            {
                // Dials the number from resources. Each failure type is reported to analytics the
                // same way and is swallowed rather than rethrown, so the exception does not reach
                // the dialog that invoked this action.
                _phoneDialer.Open(AppResources.Phone_Number_Value);
            }
            catch (ArgumentNullException ex)
            {
                Analytics.ReportException(ex, true);
            }
            catch (FeatureNotSupportedException ex)
            {
                Analytics.ReportException(ex, true);
            }
            catch (Exception ex)
            {
                Analytics.ReportException(ex, true);
            }
        }
    }
}
