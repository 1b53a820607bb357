/*
 * Backs the detail page for one vehicle. OnNavigatedTo or TryUpdatedResponse sets VIN, make/model
 * and VehicleInfo, and then four Bind methods derive the finance, interest and ownership fields
 * with their visibility and divider flags. The Bind methods must run in the order finance company,
 * additional interest, owner name, ownership type, because each divider flag reads a visibility
 * flag set by an earlier one. GoToWeb, ReturnToHome, Contact and OnAppearing follow the coverage
 * page: policy identifiers stored on navigation choose a contact dialog, an in-app web view or the
 * system browser, and polling starts whenever the page appears.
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
using MvvmHelpers;
using Galbera.ServicingPortal.Mobile.Core.Core.Configurations;
using Xamarin.Forms;
using Xamarin.Essentials.Interfaces;
using Xamarin.Essentials;
using Galbera.ServicingPortal.Mobile.Core.Services.Authentication;
using Galbera.ServicingPortal.Mobile.Core.Services.PollingManager;
using Prism.Ioc;
using Prism.DryIoc;
using Galbera.ServicingPortal.Mobile.Core.Services.Analytics;
using System.Threading.Tasks;
using Prism.Commands;
using Galbera.ServicingPortal.Mobile.Core.Core.Events;
using Galbera.ServicingPortal.Mobile.Core.Enums;

namespace Galbera.ServicingPortal.Mobile.Core.ViewModels.Policy.PolicyDetails
{
    public class VehiclesDetailsViewModel : BaseLazyUpdateViewModel<Vehicle>
    {
        private readonly IPhoneDialer _phoneDialer;
        private readonly ISessionStore _sessionStore;
        private readonly IPollingManager _pollingManager;
        /// <summary>
        /// Copied from navigation parameters in OnNavigatedTo and read by GoToWeb; they stay null
        /// or zero until a navigation that carries parameters has happened.
        /// </summary>
        private long _policySummaryId;
        private string _nextLevelMappingId;
        private string _policyNumber;
        private string _policySourceSystem;
        private readonly Action _contactAction;

        public CustomCommand MakeVehicleChangesCommand { get; private set; }
        public CustomCommand TryAgainVehicleDetailsDataCommand { get; private set; }
        public CustomCommand ReturnToHomeCommand { get; private set; }

        private string _vin;
        public string VIN
        {
            get { return _vin; }
            set { SetProperty(ref _vin, value); }
        }

        private string _vehicleMakeModel;
        public string VehicleMakeModel
        {
            get { return _vehicleMakeModel; }
            set { SetProperty(ref _vehicleMakeModel, value); }
        }

        private Vehicle _vehicleInfo;
        public Vehicle VehicleInfo
        {
            get { return _vehicleInfo; }
            set { SetProperty(ref _vehicleInfo, value); }
        }

        private bool _isCAUser;
        public bool IsCAUser
        {
            get { return _isCAUser; }
            set { SetProperty(ref _isCAUser, value); }
        }

        private string _ownerShipType;
        public string OwnerShipType
        {
            get { return _ownerShipType; }
            set { SetProperty(ref _ownerShipType, value); }
        }

        private bool _isOwnerShipTypeVisible;
        public bool IsOwnerShipTypeVisible
        {
            get { return _isOwnerShipTypeVisible; }
            set { SetProperty(ref _isOwnerShipTypeVisible, value); }
        }

        private string _ownerName;
        public string OwnerName
        {
            get { return _ownerName; }
            set { SetProperty(ref _ownerName, value); }
        }

        private bool _isOwnerNameVisible;
        public bool IsOwnerNameVisible
        {
            get { return _isOwnerNameVisible; }
            set { SetProperty(ref _isOwnerNameVisible, value); }
        }

        private string _additionalInterest;
        public string AdditionalInterest
        {
            get { return _additionalInterest; }
            set { SetProperty(ref _additionalInterest, value); }
        }
        private bool _additionalInterestVisible;
        public bool AdditionalInterestVisible
        {
            get { return _additionalInterestVisible; }
            set { SetProperty(ref _additionalInterestVisible, value); }
        }

        private string _financeCompany;
        public string FinanceCompany
        {
            get { return _financeCompany; }
            set { SetProperty(ref _financeCompany, value); }
        }
        private bool _financeCompanyVisible;
        public bool FinanceCompanyVisible
        {
            get { return _financeCompanyVisible; }
            set { SetProperty(ref _financeCompanyVisible, value); }
        }

        private bool _isVINVisible;
        public bool IsVINVisible
        {
            get { return _isVINVisible; }
            set { SetProperty(ref _isVINVisible, value); }
        }

        private bool _isVehicleMakeModelVisible;
        public bool IsVehicleMakeModelVisible
        {
            get { return _isVehicleMakeModelVisible; }
            set { SetProperty(ref _isVehicleMakeModelVisible, value); }
        }

        private bool _isBoxViewAdditionalInterestVisible;
        public bool IsBoxViewAdditionalInterestVisible
        {
            get { return _isBoxViewAdditionalInterestVisible; }
            set { SetProperty(ref _isBoxViewAdditionalInterestVisible, value); }
        }

        private bool _isBoxViewTitleOwnerNameVisible;
        public bool IsBoxViewTitleOwnerNameVisible
        {
            get { return _isBoxViewTitleOwnerNameVisible; }
            set { SetProperty(ref _isBoxViewTitleOwnerNameVisible, value); }
        }
        private bool _isBoxViewOwnerShipTypeVisible;
        public bool IsBoxViewOwnerShipTypeVisible
        {
            get { return _isBoxViewOwnerShipTypeVisible; }
            set { SetProperty(ref _isBoxViewOwnerShipTypeVisible, value); }
        }

        private bool _policyIsActive;
        public bool PolicyIsActive
        {
            get => _policyIsActive;
            set => SetProperty(ref _policyIsActive, value);
        }


        /// <summary>
        /// Chooses the automation text by IsCaUser; unlike LoadData, the getter does not guard
        /// against a null UserProfile.
        /// </summary>
        public string VehiclesDetailsMakeChanges
        {
            get
            {
                return _sessionStore.UserProfile.IsCaUser
                    ? NewAppResources.Vehicle_Details_Make_Changes_Pop_up_Automation
                    : NewAppResources.Vehicle_Details_Make_Changes_Automation;
            }
        }

        public VehiclesDetailsViewModel(INavigationService navigationService, IDialogService dialogService, ILogger logger, IPhoneDialer phoneDialer,IPollingManager pollingManager,ISessionStore sessionStore)
            : base(navigationService, dialogService, logger)
        {
            // Stays busy until OnNavigatedTo receives parameters and clears it.
            IsBusy = true;
            Title = "Vehicles Details";
            _pollingManager = pollingManager;
            _phoneDialer = phoneDialer;
            _sessionStore = sessionStore;
            MakeVehicleChangesCommand = new CustomCommand(async () =>
            {
                await GoToWeb();
            });

            TryAgainVehicleDetailsDataCommand = new CustomCommand(() =>
            {
                TryAgainVehicleDetailsData();
            });

            ReturnToHomeCommand = new CustomCommand(async () =>
            {
                await ReturnToHome();
            });
            // _contactAction is assigned after the commands, which is enough because GoToWeb only
            // reads it when a command runs after construction.
            LoadData();
            _contactAction = Contact;
        }
        private void LoadData()
        {
            if (_sessionStore.UserProfile != null)
            {
                IsCAUser = _sessionStore.UserProfile.IsCaUser;
            }
        }

        /// <summary>
        /// Only logs the attempt; nothing is reloaded.
        /// </summary>
        private void TryAgainVehicleDetailsData()
        {
            Logger.Log("Try again...");
        }

        private async Task ReturnToHome()
        {
            // Publishes the home-tab event before popping the stack to its root page.
            EventAggregator.GetEvent<GoToHomeTabEvent>().Publish();
            await NavigationService.GoBackToRootAsync();
        }

        private async Task GoToWeb()
        {
            // Returns without marking polling or navigating when the base connectivity check
            // returns true.
            if (CheckAndAlertIfNoInternetConnection()) return;
            // Marks the policy detail for polling before leaving; OnAppearing restarts the manager
            // when the page shows again.
            _pollingManager.MarkRequestForPolling(PollingRequest.PolicyDetail, _policySummaryId.ToString(), _nextLevelMappingId);
            // Ordinal, case-sensitive comparison; _policySourceSystem must be set by OnNavigatedTo
            // first, or this throws NullReferenceException.
            if (_policySourceSystem.Equals("PolicyOne"))
            {
                // The key names must match what DialogWithOneButtonView reads; contactAction lets
                // the dialog call Contact.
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
                string url = AppConfigurations.Instance().GetValue("PMExternalLink");
                url += "policyinfo";
                // Plain concatenation, e.g. configured value B and policy number P give
                // "Bpolicyinfo&policyNumber=P".
                url += "&policyNumber=" + _policyNumber;
                var parameters = new NavigationParameters();
                parameters.Add("Url", url);
                parameters.Add("Title", "Change PolicyInfo");
                await NavigationService.NavigateAsync("CustomWebView", parameters, useModalNavigation: true);
            }
            else
            {
                var amUrl = AppConfigurations.Instance().GetValue("AMPExternalLink");

                // The browser service is resolved from the Prism container at call time;
                // SystemPreferred opens the platform's in-app browser where available.
                await ((PrismApplication)Xamarin.Forms.Application.Current).Container.Resolve<IBrowser>().OpenAsync(amUrl, Xamarin.Essentials.BrowserLaunchMode.SystemPreferred);
            }
        }

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);
            // Binds only when any key is present, and then every key read below must be present as
            // well.
            if (parameters.Keys.Any())
            {
                // Assigned directly, so a blank VIN replaces any earlier value, unlike the
                // coverage page's BindVIN.
                VIN = (parameters["VIN"]).ToString();
                IsVINVisible = !string.IsNullOrWhiteSpace(VIN);
                VehicleMakeModel = (parameters["VehicleMakeModel"]).ToString();
                IsVehicleMakeModelVisible = !string.IsNullOrWhiteSpace(VehicleMakeModel);
                // The value must be a Vehicle: the as-cast gives null otherwise, and every Bind
                // method below dereferences VehicleInfo.
                VehicleInfo = parameters["VehicleInfo"] as Vehicle;
                // The order is required, because each later Bind method reads visibility flags set
                // by the earlier ones.
                BindFinanceCompany();
                BindAdditionalInterest();
                BindOwnerName();
                BindOwnerShipType();
                // Unboxing requires a boxed long exactly; a boxed int throws InvalidCastException.
                _policySummaryId = (long)parameters["PolicySummaryId"];
                _nextLevelMappingId = parameters["NextLevelMappingId"].ToString();
                _policyNumber = parameters["PolicyNumber"].ToString();
                _policySourceSystem = parameters["PolicySourceSystem"].ToString();
                // Accepts a bool or a parsable string, and a null value gives false.
                PolicyIsActive = Convert.ToBoolean(parameters["PolicyIsActive"]);
                IsBusy = false;
            }
        }

        /// <summary>
        /// Handles only a Vehicle, formatted through VehicleDetailsItemViewModel, so VIN here
        /// carries the "VIN: " prefix and make/model is the year-make-model string.
        /// </summary>
        protected override void TryUpdatedResponse(IResponseModel obj)
        {

            if (obj is Vehicle)
            {
                var vehicleDetailsItemViewModel = new VehicleDetailsItemViewModel(obj as Vehicle);
                VIN = vehicleDetailsItemViewModel.VIN;
                IsVINVisible = !string.IsNullOrWhiteSpace(VIN);
                VehicleMakeModel = vehicleDetailsItemViewModel.VehicleMakeModel;
                IsVehicleMakeModelVisible = !string.IsNullOrWhiteSpace(VehicleMakeModel);
                VehicleInfo = vehicleDetailsItemViewModel.Vehicle;
                BindFinanceCompany();
                BindAdditionalInterest();
                BindOwnerName();
                BindOwnerShipType();
                // Only the summary id is refreshed; mapping id, policy number and source system
                // keep their navigation values.
                _policySummaryId = vehicleDetailsItemViewModel.PolicySummaryId;
            }
        }

        /// <summary>
        /// The divider above ownership type follows IsOwnerNameVisible, so BindOwnerName must run
        /// first; a blank ownership type leaves OwnerShipType and its divider flag as they were.
        /// </summary>
        private void BindOwnerShipType()
        {
            IsOwnerShipTypeVisible = !string.IsNullOrWhiteSpace(VehicleInfo.OwnerShipType);
            if (IsOwnerShipTypeVisible)
            {
                IsBoxViewOwnerShipTypeVisible = IsOwnerNameVisible;
                OwnerShipType = VehicleInfo.OwnerShipType;
            }

        }
        /// <summary>
        /// The divider shows when finance company or additional interest is visible. Example:
        /// finance "Lender A", interest blank and owner name "X" give FinanceCompanyVisible true
        /// and AdditionalInterestVisible false, so the divider flag becomes true.
        /// </summary>
        private void BindOwnerName()
        {
            IsOwnerNameVisible = !string.IsNullOrWhiteSpace(VehicleInfo.TitleOwnerName);
            if (IsOwnerNameVisible)
            {
                IsBoxViewTitleOwnerNameVisible = FinanceCompanyVisible || AdditionalInterestVisible;
                OwnerName = VehicleInfo.TitleOwnerName;
            }
        }

        /// <summary>
        /// The divider follows FinanceCompanyVisible, so BindFinanceCompany must run before this; a
        /// blank interest leaves AdditionalInterest and its divider flag unchanged.
        /// </summary>
        private void BindAdditionalInterest()
        {
            AdditionalInterestVisible = !string.IsNullOrWhiteSpace(VehicleInfo.AdditionalInterest);
            if (AdditionalInterestVisible)
            {
                IsBoxViewAdditionalInterestVisible = FinanceCompanyVisible;
                AdditionalInterest = VehicleInfo.AdditionalInterest;
            }

        }

        /// <summary>
        /// First in the chain, with no divider flag of its own; a blank value hides the field but
        /// keeps the previous FinanceCompany text.
        /// </summary>
        private void BindFinanceCompany()
        {
            FinanceCompanyVisible = !string.IsNullOrWhiteSpace(VehicleInfo.FinanceCompany);
            if (FinanceCompanyVisible)
            {
                FinanceCompany = VehicleInfo.FinanceCompany;
            }
        }

        public override void OnAppearing()
        {
            base.OnAppearing();
            _pollingManager.Start();
        }

        /// <summary>
        /// Called from the dialog through _contactAction; dialer failures are reported to analytics
        /// and swallowed so they do not reach the dialog.
        /// </summary>
        private void Contact()
        {
            Analytics.TrackButtonTap("Dialog Contact Button", "");
            try
            {
                _phoneDialer.Open(AppResources.Phone_Number_Value);
            }
            catch (ArgumentNullException ex)
            {
                // All three handlers report the same way; the more specific types must come before
                // Exception, or C# rejects the catch order.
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
