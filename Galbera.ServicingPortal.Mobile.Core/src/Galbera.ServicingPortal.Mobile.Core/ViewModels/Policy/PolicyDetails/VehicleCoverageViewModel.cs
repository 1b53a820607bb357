/*
 * Backs the coverage page for one vehicle on a policy. OnNavigatedTo fills the coverage list and
 * the VIN and make/model text, and stores the policy identifiers that GoToWeb needs later.
 * TryUpdatedResponse refreshes the VIN, make/model and summary id when a newer Vehicle arrives.
 * GoToWeb first marks the policy detail for polling, then chooses by policy source system between
 * a phone-contact dialog, an in-app web view and the system browser. OnAppearing starts the
 * polling manager each time the page shows. VehicleDetailsItemViewModel turns a Vehicle into
 * display strings and visibility flags, and both vehicle view models use it.
 */
using Prism.Navigation;
using Prism.Services.Dialogs;
using System;
using System.Collections.Generic;
using System.Linq;
using MvvmHelpers;
using Galbera.ServicingPortal.Mobile.Core.Core.APIClient.Interface;
using Galbera.ServicingPortal.Mobile.Core.Core.Commands;
using Galbera.ServicingPortal.Mobile.Core.Core.Configurations;
using Galbera.ServicingPortal.Mobile.Core.Core.Loggers;
using Galbera.ServicingPortal.Mobile.Core.Models;
using Galbera.ServicingPortal.Mobile.Core.Resources.Resx;
using Xamarin.Forms;
using Xamarin.Essentials.Interfaces;
using Galbera.ServicingPortal.Mobile.Core.Services.Authentication;
using Galbera.ServicingPortal.Mobile.Core.Services.PollingManager;
using Prism.Ioc;
using Prism.DryIoc;
using Prism.Mvvm;
using Galbera.ServicingPortal.Mobile.Core.Services.Analytics;
using System.Threading.Tasks;
using Prism.Commands;
using Galbera.ServicingPortal.Mobile.Core.Core.Events;
using Galbera.ServicingPortal.Mobile.Core.Enums;

namespace Galbera.ServicingPortal.Mobile.Core.ViewModels.Policy.PolicyDetails
{
    public class VehicleCoverageViewModel : BaseLazyUpdateViewModel<Vehicle>
    {
        private readonly IPhoneDialer _phoneDialer;
        private readonly ISessionStore _sessionStore;
        private readonly IPollingManager _pollingManager;

        /// <summary>
        /// Policy identifiers copied from navigation parameters in OnNavigatedTo and read by
        /// GoToWeb, so they stay null or zero until a navigation that carries parameters has
        /// happened.
        /// </summary>
        private long _policySummaryId;
        private string _nextLevelMappingId;
        private string _policyNumber;
        private string _policySourceSystem;
        /// <summary>
        /// Holds Contact as a delegate so it can be handed to the dialog, which invokes it to dial
        /// the contact number.
        /// </summary>
        private readonly Action _contactAction;

        public CustomCommand MakeVehicleCoverageChangesCommand { get; private set; }
        public CustomCommand TryAgainVehiclesCoverageDataCommand { get; private set; }
        public CustomCommand ReturnToHomeCommand { get; private set; }
        public CustomCommand MakeVehicleChangesCommand { get; private set; }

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

        private ObservableRangeCollection<Coverage> _vehicleCoverageList;
        public ObservableRangeCollection<Coverage> VehicleCoverageList
        {
            get { return _vehicleCoverageList; }
            set { SetProperty(ref _vehicleCoverageList, value); }
        }

        private bool _isCAUser;
        public bool IsCAUser
        {
            get { return _isCAUser; }
            set { SetProperty(ref _isCAUser, value); }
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

        private bool _isBoxViewVinMakeModelVisible;
        public bool IsBoxViewVinMakeModelVisible
        {
            get { return _isBoxViewVinMakeModelVisible; }
            set { SetProperty(ref _isBoxViewVinMakeModelVisible, value); }
        }

        public int VehicleCoverageItemHeight => 72 + 1;

        private bool _policyIsActive;
        public bool PolicyIsActive
        {
            get => _policyIsActive;
            set => SetProperty(ref _policyIsActive, value);
        }

        /// <summary>
        /// Picks the automation text by the session's IsCaUser flag; the getter reads UserProfile
        /// without a null check, so it needs a loaded profile, unlike LoadData, which tolerates
        /// null.
        /// </summary>
        public string VehiclesCoveragesMakeChanges
        {
            get
            {
                return _sessionStore.UserProfile.IsCaUser
                    ? NewAppResources.Vehicle_Coverages_Make_Changes_Pop_Up_Automation
                    : NewAppResources.Vehicle_Coverages_Make_Changes_Automation;
            }
        }


        public VehicleCoverageViewModel(INavigationService navigationService, IDialogService dialogService, ILogger logger, IPhoneDialer phoneDialer, ISessionStore sessionStore, IPollingManager pollingManager)
            : base(navigationService, dialogService, logger)
        {
            // Stays busy until OnNavigatedTo receives parameters and clears it; a navigation with
            // no parameters leaves it true.
            IsBusy = true;
            Title = "Vehicles Coverage";
            _pollingManager = pollingManager;
            _phoneDialer = phoneDialer;
            _sessionStore = sessionStore;
            // Only reads the session profile, so it does not depend on the commands or the contact
            // delegate created below.
            LoadData();

            _contactAction = Contact;

            MakeVehicleCoverageChangesCommand = new CustomCommand(async () =>
            {
                await GoToWeb();

            });

            TryAgainVehiclesCoverageDataCommand = new CustomCommand(() =>
            {
                TryAgainVehiclesCoverageData();
            });

            ReturnToHomeCommand = new CustomCommand(async () =>
            {
                await ReturnToHome();
            });
        }

        private void LoadData()
        {
            if (_sessionStore.UserProfile != null)
            {
                IsCAUser = _sessionStore.UserProfile.IsCaUser;
            }
        }

        /// <summary>
        /// Only logs the attempt; no data is reloaded and no flags change.
        /// </summary>
        private void TryAgainVehiclesCoverageData()
        {
            Logger.Log("Try again...");
        }

        /// <summary>
        /// Publishes GoToHomeTabEvent first and then pops the navigation stack back to its root
        /// page; the publish has already happened even if the pop fails.
        /// </summary>
        private async Task ReturnToHome()
        {
            EventAggregator.GetEvent<GoToHomeTabEvent>().Publish();
            await NavigationService.GoBackToRootAsync();
        }

        private async Task GoToWeb()
        {
            // Returns without marking polling or navigating when the base connectivity check
            // returns true.
            if (CheckAndAlertIfNoInternetConnection()) return;
            // Marks the policy detail for polling with the summary and mapping ids before the user
            // leaves the page; OnAppearing calls Start when this page shows again.
            _pollingManager.MarkRequestForPolling(PollingRequest.PolicyDetail, _policySummaryId.ToString(), _nextLevelMappingId);
            // string.Equals is ordinal and case-sensitive, so "policyone" falls through to the
            // last branch; _policySourceSystem must have been set by OnNavigatedTo, since calling
            // Equals on null throws NullReferenceException.
            if (_policySourceSystem.Equals("PolicyOne"))
            {
                // The key names must match those the DialogWithOneButtonView dialog reads;
                // contactAction passes Contact so the dialog can start a phone call.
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
                // Builds the link by plain concatenation: a configured value B and policy number P
                // give "Bpolicyinfo&policyNumber=P", with nothing inserted between B and
                // "policyinfo".
                url += "policyinfo";
                url += "&policyNumber=" + _policyNumber;
                var parameters = new NavigationParameters();
                parameters.Add("Url", url);
                parameters.Add("Title", "Change PolicyInfo");
                // Opened with modal navigation, so the web view is pushed above the current stack
                // rather than into it.
                await NavigationService.NavigateAsync("CustomWebView", parameters, useModalNavigation: true);
            }
            else
            {
                var amUrl = AppConfigurations.Instance().GetValue("AMPExternalLink");

                // The browser service is resolved from the Prism container at call time rather
                // than injected; SystemPreferred uses the platform's in-app browser where one is
                // available.
                await ((PrismApplication)Application.Current).Container.Resolve<IBrowser>().OpenAsync(amUrl, Xamarin.Essentials.BrowserLaunchMode.SystemPreferred);
            }
        }


        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);
            // Binds only when any key is present, and then every key read below must be present
            // too, because each value is cast or has ToString called on it.
            if (parameters.Keys.Any())
            {
                // The as-cast yields null if the stored value is not a List<Coverage>.
                VehicleCoverageList = new ObservableRangeCollection<Coverage>(parameters["VehicleCoverages"] as List<Coverage>);
                // VIN must be bound before make/model, because BindVehicleMakeModel reads
                // IsVINVisible.
                BindVIN((parameters["VIN"]).ToString());
                BindVehicleMakeModel((parameters["VehicleMakeModel"]).ToString());
                // Unboxing requires a boxed long exactly; a boxed int here throws
                // InvalidCastException.
                _policySummaryId = (long)parameters["PolicySummaryId"];
                _nextLevelMappingId = parameters["NextLevelMappingId"].ToString();
                _policyNumber = parameters["PolicyNumber"].ToString();
                _policySourceSystem = parameters["PolicySourceSystem"].ToString();
                // Convert.ToBoolean accepts a bool or a string such as "True", and a null value
                // gives false.
                PolicyIsActive = Convert.ToBoolean(parameters["PolicyIsActive"]);
                IsBusy = false;
            }
        }

        /// <summary>
        /// Handles only a Vehicle and formats it through VehicleDetailsItemViewModel, so VIN
        /// arrives with its "VIN: " prefix; only the summary id is refreshed, while mapping id,
        /// policy number and source system keep their navigation values.
        /// </summary>
        protected override void TryUpdatedResponse(IResponseModel obj)
        {

            if (obj is Vehicle)
            {
                var vehicleDetailsItemViewModel = new VehicleDetailsItemViewModel(obj as Vehicle);
                BindVIN(vehicleDetailsItemViewModel.VIN);
                BindVehicleMakeModel(vehicleDetailsItemViewModel.VehicleMakeModel);
                _policySummaryId = vehicleDetailsItemViewModel.PolicySummaryId;
            }
        }
        /// <summary>
        /// A blank vin hides the field, but VIN keeps whatever value it held before.
        /// </summary>
        private void BindVIN(string vin)
        {
            IsVINVisible = !string.IsNullOrWhiteSpace(vin);
            if (IsVINVisible)
            {
                VIN = vin;
            }
        }
        private void BindVehicleMakeModel(string vehicleMakeModel)
        {
            IsVehicleMakeModelVisible = !string.IsNullOrWhiteSpace(vehicleMakeModel);
            if (IsVehicleMakeModelVisible)
            {
                // Inside this branch the expression is true, because IsVehicleMakeModelVisible was
                // just set; with a blank make/model this flag is not touched and keeps its earlier
                // value.
                IsBoxViewVinMakeModelVisible = IsVINVisible || IsVehicleMakeModelVisible;
                VehicleMakeModel = vehicleMakeModel;
            }
        }

        public override void OnAppearing()
        {
            base.OnAppearing();
            // Starts polling each time the page appears, which includes returning from the web
            // view or browser opened by GoToWeb.
            _pollingManager.Start();
        }
        /// <summary>
        /// Called from the dialog through _contactAction; any exception from the dialer is reported
        /// to analytics and swallowed, so it does not propagate back into the dialog.
        /// </summary>
        private void Contact()
        {
            Analytics.TrackButtonTap("Dialog Contact Button", "");
            try
            {
                _phoneDialer.Open(AppResources.Phone_Number_Value);
            }
            catch (Exception ex)
            {
                Analytics.ReportException(ex, true);
            }
        }

    }

    /// <summary>
    /// Formats one Vehicle into display strings and visibility flags, all set in the constructor.
    /// </summary>
    public class VehicleDetailsItemViewModel : BindableBase
    {
        public long PolicySummaryId { get; set; }

        public string NextLevelMappingId { get; set; }

        private string _vin;
        public string VIN
        {
            get { return _vin; }
            set { SetProperty(ref _vin, value); }
        }
        private string _vinIdCard;
        public string VinIdCard
        {
            get { return _vinIdCard; }
            set { SetProperty(ref _vinIdCard, value); }
        }

        private string _vehicleMakeModel;
        public string VehicleMakeModel
        {
            get { return _vehicleMakeModel; }
            set { SetProperty(ref _vehicleMakeModel, value); }
        }

        private string _vehicleMakeModelAutomationPropertyName;
        public string VehicleMakeModelAutomationPropertyName
        {
            get { return _vehicleMakeModelAutomationPropertyName; }
            set { SetProperty(ref _vehicleMakeModelAutomationPropertyName, value); }
        }


        private Vehicle _vehicle;
        public Vehicle Vehicle
        {
            get { return _vehicle; }
            set { SetProperty(ref _vehicle, value); }
        }
        private Coverage _vehicleCoverage;
        public Coverage VehicleCoverage
        {
            get { return _vehicleCoverage; }
            set { SetProperty(ref _vehicleCoverage, value); }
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

        public int VehicleItemHeight => 72 + 1;

        /// <summary>
        /// Defaults to true; nothing in this class changes it.
        /// </summary>
        private bool _isVehicleListLineVisible = true;
        public bool IsVehicleListLineVisible
        {
            get { return _isVehicleListLineVisible; }
            set { SetProperty(ref _isVehicleListLineVisible, value); }
        }

        /// <summary>
        /// vehicle must not be null, since every line of the constructor dereferences it.
        /// </summary>
        public VehicleDetailsItemViewModel(Vehicle vehicle)
        {
            // A null Vin gives "" and hides the field; any other value gets the prefix, so an
            // empty Vin gives "VIN: ", which counts as visible.
            VIN = vehicle.Vin == null ? "" : "VIN: " + vehicle.Vin;
            VinIdCard = vehicle.VinIdCard;
            IsVINVisible = !string.IsNullOrWhiteSpace(VIN);
            // Empty only when both Make and Model are null; otherwise null parts concatenate as
            // empty, e.g. Year 2019, Make "Ford", Model null gives "2019 Ford ".
            VehicleMakeModel = vehicle.Make == null && vehicle.Model == null ? "" : vehicle.Year.ToString() + " " + vehicle.Make + " " + vehicle.Model;
            // Accessibility text is built even when VehicleMakeModel is empty.
            VehicleMakeModelAutomationPropertyName = "Vehicle's Make Model " + VehicleMakeModel + "  Selecting this will open Vehicle details screen";
            IsVehicleMakeModelVisible = !string.IsNullOrWhiteSpace(VehicleMakeModel);
            Vehicle = vehicle;
            VehicleCoverage = vehicle.Coverages;
            PolicySummaryId = vehicle.PolicySummaryId;
            NextLevelMappingId = vehicle.NextLevelMappingId.ToString();
        }
    }
}
