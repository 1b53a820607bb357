/*
 * Backs the policy details page: it fetches a policy's details and coverages for the policy number
 * passed in navigation. It turns them into bindable contact fields, row lists and list heights,
 * and sends taps to the driver, vehicle, coverage, ID card and change pages. Loading depends on
 * one cancellation source that OnDisappearing cancels and clears. A load that is attempted or
 * cancelled while the source is cleared sets _reloadOnAppearing, so OnAppearing recreates the
 * source and loads again. A polling event, subscribed in the constructor and dropped on back
 * press, reloads the data and republishes the driver or vehicle row whose mapping id matches the
 * request.
 */
using MvvmHelpers;
using Newtonsoft.Json;
using Prism.Commands;
using Prism.Events;
using Prism.Ioc;
using Prism.Navigation;
using Prism.Services.Dialogs;
using Galbera.ServicingPortal.Mobile.Core.Core;
using Galbera.ServicingPortal.Mobile.Core.Core.APIClient.Interface;
using Galbera.ServicingPortal.Mobile.Core.Core.Commands;
using Galbera.ServicingPortal.Mobile.Core.Core.Configurations;
using Galbera.ServicingPortal.Mobile.Core.Core.Events;
using Galbera.ServicingPortal.Mobile.Core.Core.Loggers;
using Galbera.ServicingPortal.Mobile.Core.Enums;
using Galbera.ServicingPortal.Mobile.Core.Helpers;
using Galbera.ServicingPortal.Mobile.Core.Models;
using Galbera.ServicingPortal.Mobile.Core.Resources.Resx;
using Galbera.ServicingPortal.Mobile.Core.Services.Analytics;
using Galbera.ServicingPortal.Mobile.Core.Services.Authentication;
using Galbera.ServicingPortal.Mobile.Core.Services.Policy;
using Galbera.ServicingPortal.Mobile.Core.Services.PollingManager;
using Galbera.ServicingPortal.Mobile.Core.ViewModels.Policy;
using Galbera.ServicingPortal.Mobile.Core.ViewModels.Policy.PolicyDetails;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Essentials.Interfaces;
using Xamarin.Forms;

namespace Galbera.ServicingPortal.Mobile.Core.ViewModels
{
    /// <summary>
    /// View model for the policy details page. It holds the state of both the summary tab and the
    /// coverage tab, which PolicySummaryCommand and CoverageCommand switch between.
    /// </summary>
    public class PolicyDetailsViewModel : BaseViewModel
    {
        #region Enum
        /// <summary>
        /// Chooses which change page MakePolicyChange links to: PolicyInfo maps to the "policyinfo"
        /// path and PolicyDocument maps to "documents".
        /// </summary>
        internal enum PolicyChangeType
        {
            PolicyInfo = 0,
            PolicyDocument = 1,
        }
        #endregion

        #region Private Fields
        private readonly IPhoneDialer _phoneDialer;
        private readonly ISessionStore _sessionStore;
        /// <summary>
        /// Created in the constructor and in OnAppearing, then cancelled and set to null in
        /// OnDisappearing. LoadData reads null as "page not visible" and defers the load instead of
        /// fetching.
        /// </summary>
        private CancellationTokenSource _cancellationTokenSource;
        /// <summary>
        /// Fixed row height used to size the driver list. DriverListHeight is the row count times
        /// this value, so three drivers give 3 × 74 = 222.
        /// </summary>
        private readonly int _driverItemHeight = 74;
        /// <summary>
        /// Row height for the vehicle list, also used for both coverage lists.
        /// </summary>
        private readonly int _vehicleItemHeight = 74;
        /// <summary>
        /// Holds Contact as a delegate so it can be passed to the one-button dialog under the
        /// "contactAction" parameter.
        /// </summary>
        private readonly Action _contactAction;
        /// <summary>
        /// Set when a load is skipped or cancelled because the page went away. OnAppearing clears
        /// it and runs LoadData once.
        /// </summary>
        private bool _reloadOnAppearing;
        #endregion

        public PolicyDetailsViewModel(
            INavigationService navigationService,
            IDialogService dialogService,
            ILogger logger,
            IPolicyService policyService,
            IPollingManager pollingManager,
            IPhoneDialer phoneDialer
            ) : base(navigationService, dialogService, logger)
        {
            _policyService = policyService;
            _pollingManager = pollingManager;
            _phoneDialer = phoneDialer;

            // The session store is resolved from the application's DryIoc container rather than
            // injected, so Application.Current must be a Prism DryIoc application when this view
            // model is built.
            _sessionStore = ((Prism.DryIoc.PrismApplication)Application.Current).Container.Resolve<ISessionStore>();

            ShowIDCardCommand = new CustomCommand(async () => await ShowIDCard());
            // The list commands take object because they receive the tapped event args from the
            // view. Their handlers cast the argument to ItemTappedEventArgs and read the tapped
            // item.
            DriverDetailsCommand = new DelegateCommand<object>(async driverInfo => await DriverDetailsAsync(driverInfo));
            VehiclesDetailsCommand = new DelegateCommand<object>(async vehicleInfo => await VehiclesDetailsAsync(vehicleInfo));
            VehiclesCoverageCommand = new DelegateCommand<object>(async vehicleCoverageInfo => await VehiclesCoverageAsync(vehicleCoverageInfo));
            PolicySummaryCommand = new CustomCommand(() => PolicySummaryAsync());
            CoverageCommand = new CustomCommand(() => CoverageAsync());
            ContactMakeChangesCommand = new CustomCommand(async () => await GoToWeb());
            ViewDocumentCommand = new CustomCommand(async () => await ViewDocuments());
            TryAgainPolicyDetailsDataCommand = new CustomCommand(async () => await TryAgainPolicyDetailsData());
            ReturnToHomeCommand = new CustomCommand(async () => await ReturnToHome());

            // The page opens on the summary tab. IsCoverageVisible stays at its default false
            // until CoverageCommand runs.
            IsPolicySummaryVisible = true;

            _contactAction = Contact;

            Title = "Policy Details";

            if (_cancellationTokenSource == null)
            {
                _cancellationTokenSource = new CancellationTokenSource();
            }

            // Subscribed for the life of the view model and removed in OnBackPressed, so polling
            // refreshes keep reaching this page until the user backs out of it.
            EventAggregator.GetEvent<ViewStoreRefreshPollingEvent>().Subscribe(RefreshPolicyDataForViewStoreRequest);
        }

        /// <summary>
        /// Cancelling the shared source aborts any running LoadData, whose
        /// OperationCanceledException handler then marks the data for reload. Setting the field to
        /// null makes later loads wait for OnAppearing.
        /// </summary>
        public override void OnDisappearing()
        {
            base.OnDisappearing();

            _cancellationTokenSource?.Cancel();
            _cancellationTokenSource = null;
        }

        /// <summary>
        /// Handler for the polling refresh event. It reloads the policy, then looks for a driver or
        /// vehicle whose NextLevelMappingId, as text, equals the request id, and publishes that
        /// item through TryingFetchUpdatedResponse. Because it is an async void event handler that
        /// nothing awaits, it catches every exception and reports it to analytics.
        /// </summary>
        private async void RefreshPolicyDataForViewStoreRequest(string uniqueRequestId)
        {
            try
            {
                await LoadData();

                // Ids are compared as strings, so the request id must match the ToString form of
                // NextLevelMappingId exactly. With no match, nothing is published for drivers.
                var driverSummary = PolicyDetails.DriverDetails.FirstOrDefault(obj => obj.NextLevelMappingId.ToString() == uniqueRequestId);

                if (driverSummary != null)
                {
                    EventAggregator.GetEvent<TryingFetchUpdatedResponse>().Publish(driverSummary);
                }

                var vehicleSummary = PolicyDetails.Vehicles.FirstOrDefault(obj => obj.NextLevelMappingId.ToString() == uniqueRequestId);

                if (vehicleSummary != null)
                {
                    EventAggregator.GetEvent<TryingFetchUpdatedResponse>().Publish(vehicleSummary);
                }

                var vehicleCoverageSummary = PolicyDetails.Vehicles.FirstOrDefault(obj => obj.NextLevelMappingId.ToString() == uniqueRequestId);

                if (vehicleCoverageSummary != null)
                {
                    EventAggregator.GetEvent<TryingFetchUpdatedResponse>().Publish(vehicleCoverageSummary);
                }
            }
            catch (Exception ex)
            {
                Analytics.ReportException(ex, false);
            }
        }

        #region Commands Implementation
        /// <summary>
        /// Retry command for the error state. It reuses LoadData, so it does nothing while offline
        /// or while the page is hidden.
        /// </summary>
        private async Task TryAgainPolicyDetailsData()
        {
            await LoadData();
        }

        private async Task ReturnToHome()
        {
            // switch to home tab
            EventAggregator.GetEvent<GoToHomeTabEvent>().Publish();

            // navigate to root
            await NavigationService.GoBackToRootAsync();
        }
        #endregion

        #region Override Methods
        /// <summary>
        /// Reads the policy number and starts a load, then reads the active flag. Both keys are
        /// optional, and a missing PolicyNumber means no data is fetched.
        /// </summary>
        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);

            if (parameters != null && parameters.ContainsKey("PolicyNumber"))
            {
                PolicyNumber = parameters["PolicyNumber"].ToString();
                LoadData();
            }

            if (parameters != null && parameters.ContainsKey("PolicyIsActive"))
            {
                // Convert.ToBoolean accepts a bool or a string such as "true". The flag is
                // forwarded to the driver, vehicle and vehicle coverage pages.
                PolicyIsActive = Convert.ToBoolean(parameters["PolicyIsActive"]);
            }
        }

        /// <summary>
        /// Drops the polling refresh subscription when the user backs out, so the event stops
        /// reloading this page once it has been left.
        /// </summary>
        protected override Task OnBackPressed()
        {
            EventAggregator.GetEvent<ViewStoreRefreshPollingEvent>().Unsubscribe(RefreshPolicyDataForViewStoreRequest);
            return base.OnBackPressed();
        }
        #endregion Override Methods

        #region Private Methods
        /// <summary>
        /// Fetches details and then coverages for PolicyNumber with the current token, derives the
        /// header text, contact fields and four row lists, and keeps IsBusy true for the whole run.
        /// Offline, it returns at once without changing anything. With no token source, it defers
        /// to OnAppearing through _reloadOnAppearing.
        /// </summary>
        private async Task LoadData()
        {
            if (IsOffline)
                return;

            if (_cancellationTokenSource == null)
            {
                _reloadOnAppearing = true;
                return;
            }

            // The token is read once, so a later OnDisappearing cancels exactly this run.
            var cancellationToken = _cancellationTokenSource.Token;
            IsBusy = true;

            try
            {
                PolicyDetails = await _policyService.GetPolicyDetailsAsync(PolicyNumber, true, cancellationToken);
                // Coverages are fetched after details. A failure in either call skips all the
                // binding below and goes to the catch blocks.
                PolicyCoverages = await _policyService.GetPolicyCoveragesAsync(PolicyNumber, true, cancellationToken);

                if (_sessionStore.UserProfile != null)
                {
                    // IsCAUser is a snapshot refreshed only here, and it keeps its previous value
                    // when there is no profile. The private IsCaUser getter reads the profile live
                    // instead.
                    IsCAUser = _sessionStore.UserProfile.IsCaUser;
                }
                PolicyHeader = $"Policy # {PolicyNumber}";
                // Both dates are formatted as month/day/four-digit year and combined into a single
                // line of text.
                PolicyEffectiveText = $"Effective {PolicyDetails?.EffectiveDate.ToString("MM/dd/yyyy")} thru {PolicyDetails?.ExpirationDate.ToString("MM/dd/yyyy")}";

                // These Bind calls must run in this order, because each one's separator flag reads
                // the visibility flags set by the calls before it. For example, the mailing
                // separator shows if garaging, phone or email is visible.
                if (PolicyDetails?.ContactDetail != null)
                {
                    BindEmailAddressData();
                    BindCellPhoneData();
                    BindGaragingAddressData();
                    BindMailingAddressData();
                }

                // Each list gets a new collection before it is filled, so a reload replaces the
                // old rows instead of appending to them.
                DriverListSource = new ObservableRangeCollection<DriverDetailsItemViewModel>();
                DriverItemList();
                VehicleListSource = new ObservableRangeCollection<VehicleDetailsItemViewModel>();
                VehicleItemList();
                PolicyCoverageListSource = new ObservableRangeCollection<PolicyCoverageItemViewModel>();
                PolicyCoverageItemList();
                // VehicleCoverageItemList loops over the vehicle rows built by VehicleItemList, so
                // it has to run after it.
                VehicleCoverageListSource = new ObservableRangeCollection<VehicleCoverageItemModel>();
                VehicleCoverageItemList();
            }
            catch (OperationCanceledException)
            {
                _reloadOnAppearing = true;
            }
            catch (Exception ex)
            {
                ShowErrorAlert(ex.Message);
                Analytics.ReportException(ex, true);
            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// Builds one row per driver, sizes the list to count × 74 and creates the last row with
        /// its separator line hidden. With null or no drivers, the list is hidden and
        /// DriverListHeight keeps its previous value.
        /// </summary>
        private void DriverItemList()
        {
            if (PolicyDetails.DriverDetails != null && PolicyDetails.DriverDetails.Count > 0)
            {
                DriverListHeight = PolicyDetails.DriverDetails.Count * _driverItemHeight;
                IsDriverListVisible = true;
                for (int i = 0; i <= PolicyDetails.DriverDetails.Count - 1; i++)
                {
                    // Every row but the last keeps the item's default line setting. With 3
                    // drivers, indexes 0 and 1 are added as they are and index 2 gets
                    // IsDriverListLineVisible false.
                    if (i != PolicyDetails.DriverDetails.Count - 1)
                    {
                        DriverListSource.Add(new DriverDetailsItemViewModel(PolicyDetails.DriverDetails[i]));
                    }
                    else
                    {
                        DriverListSource.Add(new DriverDetailsItemViewModel(PolicyDetails.DriverDetails[i]) { IsDriverListLineVisible = false });
                    }
                }
            }
            else
            {
                IsDriverListVisible = false;
            }
        }

        /// <summary>
        /// Follows the driver list pattern: one row per vehicle, height count × 74, separator
        /// hidden on the last row, and the list hidden when there are no vehicles.
        /// </summary>
        private void VehicleItemList()
        {
            if (PolicyDetails.Vehicles != null && PolicyDetails.Vehicles.Count > 0)
            {
                VehicleListHeight = PolicyDetails.Vehicles.Count * _vehicleItemHeight;
                IsVehicleListVisible = true;
                for (int i = 0; i <= PolicyDetails.Vehicles.Count - 1; i++)
                {
                    if (i != PolicyDetails.Vehicles.Count - 1)
                    {
                        VehicleListSource.Add(new VehicleDetailsItemViewModel(PolicyDetails.Vehicles[i]));
                    }
                    else
                    {
                        VehicleListSource.Add(new VehicleDetailsItemViewModel(PolicyDetails.Vehicles[i]) { IsVehicleListLineVisible = false });
                    }
                }
            }
            else
            {
                IsVehicleListVisible = false;
            }
        }

        /// <summary>
        /// Shows only coverages with CovTypeCd "P". The null checks come before PolicyCoverageList
        /// in the condition because that getter dereferences PolicyCoverages.Coverages, and
        /// short-circuit evaluation stops it running when either is null.
        /// </summary>
        private void PolicyCoverageItemList()
        {
            if (PolicyCoverages != null && PolicyCoverages.Coverages != null && PolicyCoverages.Coverages.Count > 0 && PolicyCoverageList.Count > 0)
            {
                PolicyCoverageListHeight = PolicyCoverageList.Count * _vehicleItemHeight;
                IsPolicyCoverageListVisible = true;
                // Each read of PolicyCoverageList filters the coverages again. Rows before the
                // last get ShouldShowBottomLine true, so 4 "P" coverages put lines under rows 0 to
                // 2 only.
                for (int i = 0; i < PolicyCoverageList.Count; i++)
                {
                    if (i != PolicyCoverageList.Count - 1)
                    {
                        PolicyCoverageListSource.Add(new PolicyCoverageItemViewModel(PolicyCoverageList[i]) { ShouldShowBottomLine = true });
                    }
                    else
                    {
                        PolicyCoverageListSource.Add(new PolicyCoverageItemViewModel(PolicyCoverageList[i]));
                    }
                }
            }
            else
            {
                IsPolicyCoverageListVisible = false;
            }
        }

        /// <summary>
        /// Groups the coverages with CovTypeCd "V" by vehicle. For each vehicle row it collects the
        /// coverages whose VinNo equals the row's VinIdCard, then adds one item carrying the
        /// vehicle's VIN, make and model and ids. A vehicle with no matching coverage still gets an
        /// item, with an empty list.
        /// </summary>
        private void VehicleCoverageItemList()
        {
            if (PolicyCoverages != null && PolicyCoverages.Coverages != null && PolicyCoverages.Coverages.Count > 0 && VehicleCoverageList.Count > 0)
            {
                VehicleListHeight = VehicleListSource.Count * _vehicleItemHeight;
                IsVehicleCoverageListVisible = true;
                for (int s = 0; s < VehicleListSource.Count; s++)
                {
                    List<Coverage> coverages = new List<Coverage>();
                    for (int r = 0; r < VehicleCoverageList.Count; r++)
                    {
                        // string.Equals is ordinal and case-sensitive here, and two nulls count as
                        // equal. With vehicles A and B and coverages for A, A and B, A's item gets
                        // two coverages and B's gets one.
                        if (string.Equals(VehicleCoverageList[r].VinNo, VehicleListSource[s].VinIdCard))
                        {
                            coverages.Add(VehicleCoverageList[r]);
                        }
                    }
                    VehicleCoverageListSource.Add(
                        new VehicleCoverageItemModel(
                            coverages,
                            VehicleListSource[s].VIN,
                            VehicleListSource[s].VehicleMakeModel,
                            VehicleListSource[s].PolicySummaryId,
                            VehicleListSource[s].NextLevelMappingId
                            )
                        );
                }
            }
            else
            {
                IsVehicleCoverageListVisible = false;
            }
        }

        /// <summary>
        /// Shows the mailing address when either address line has non-blank text. Its separator
        /// shows when garaging, phone or email is visible, which relies on those being bound first.
        /// A null address object leaves all mailing flags and text as they were.
        /// </summary>
        private void BindMailingAddressData()
        {
            if (PolicyDetails.ContactDetail.MailingAddress != null)
            {
                IsMailingAddressVisible = !string.IsNullOrWhiteSpace(PolicyDetails.ContactDetail.MailingAddress.AddressLine1) || !string.IsNullOrWhiteSpace(PolicyDetails.ContactDetail.MailingAddress.AddressLine2);
                if (!IsMailingAddressVisible)
                {
                    return;
                }

                IsBoxViewMailingAddressVisible = IsGargingAddressVisible || IsCellPhoneVisible || IsEmailAddressVisible;
                MailingAddress = PolicyDetails.ContactDetail.MailingAddress.FullAddress;
            }
        }

        /// <summary>
        /// Works like the mailing address, but its separator depends only on phone and email, which
        /// BindCellPhoneData and BindEmailAddressData set earlier in LoadData.
        /// </summary>
        private void BindGaragingAddressData()
        {
            if (PolicyDetails.ContactDetail.GaragingAddress != null)
            {
                IsGargingAddressVisible = !string.IsNullOrWhiteSpace(PolicyDetails.ContactDetail.GaragingAddress.AddressLine1) || !string.IsNullOrWhiteSpace(PolicyDetails.ContactDetail.GaragingAddress.AddressLine2);
                if (!IsGargingAddressVisible)
                {
                    return;
                }

                IsBoxViewGaragingAddressVisible = IsCellPhoneVisible || IsEmailAddressVisible;
                GaragingAddress = PolicyDetails.ContactDetail.GaragingAddress.FullAddress;
            }
        }

        /// <summary>
        /// Shows the primary phone when it has non-blank text, formatted by
        /// CommonHelper.FormatAsPhoneNumber. Its separator shows only when an email is also
        /// visible.
        /// </summary>
        private void BindCellPhoneData()
        {
            IsCellPhoneVisible = !string.IsNullOrWhiteSpace(PolicyDetails.ContactDetail.PrimaryPhone);
            if (!IsCellPhoneVisible)
            {
                return;
            }

            IsBoxViewPrimaryPhoneVisible = IsEmailAddressVisible;
            CellPhone = CommonHelper.FormatAsPhoneNumber(PolicyDetails.ContactDetail.PrimaryPhone);
        }

        /// <summary>
        /// Email is bound first and has no separator flag of its own. When non-blank, it is shown
        /// in lowercase.
        /// </summary>
        private void BindEmailAddressData()
        {
            IsEmailAddressVisible = !string.IsNullOrWhiteSpace(PolicyDetails.ContactDetail.EmailAddress);
            if (!IsEmailAddressVisible)
            {
                return;
            }

            EmailAddress = PolicyDetails.ContactDetail.EmailAddress.ToLower() ?? "";
        }

        /// <summary>
        /// Returns early when CheckAndAlertIfNoInternetConnection returns true. Otherwise it opens
        /// the ID card page, but only when details are loaded and have a source system; in any
        /// other case the tap does nothing.
        /// </summary>
        private async Task ShowIDCard()
        {
            if (CheckAndAlertIfNoInternetConnection())
            {
                return;
            }

            if (PolicyDetails != null && PolicyDetails.PolicySourceSystem != null)
            {
                var navigationParam = new NavigationParameters
                {
                    { "PolicySummaryId", PolicyDetails.PolicySummaryId },
                    { "PolicySourceSystem", PolicyDetails.PolicySourceSystem }
                };
            
                await NavigationService.NavigateAsync("PolicyIdCardView", navigationParam);
            }
        }

        /// <summary>
        /// Runs on a list tap. The argument must be ItemTappedEventArgs whose Item is a
        /// DriverDetailsItemViewModel. The driver's fields, plus the policy number, source system
        /// and active flag, go to DriverDetailView as navigation parameters.
        /// </summary>
        private async Task DriverDetailsAsync(object driver)
        {
            if (CheckAndAlertIfNoInternetConnection())
            {
                return;
            }

            Analytics.TrackButtonTap("Driver Details Button");

            var driverStatus = ((driver as ItemTappedEventArgs).Item as DriverDetailsItemViewModel).DriverStatus;
            var driverName = ((driver as ItemTappedEventArgs).Item as DriverDetailsItemViewModel).DriverName;
            var driverInfo = ((driver as ItemTappedEventArgs).Item as DriverDetailsItemViewModel).Driver;
            var policySummaryId = ((driver as ItemTappedEventArgs).Item as DriverDetailsItemViewModel).PolicySummaryId;
            var nextLevelMappingId = ((driver as ItemTappedEventArgs).Item as DriverDetailsItemViewModel).NextLevelMappingId;

            var navigationParam = new NavigationParameters
            {
                { "DriverName", driverName },
                { "DriverStatus", driverStatus },
                { "DriverInfo", driverInfo },
                { "PolicySummaryId", policySummaryId },
                { "NextLevelMappingId", nextLevelMappingId },
                { "PolicyNumber", PolicyNumber},
                { "PolicySourceSystem", PolicyDetails.PolicySourceSystem},
                { "PolicyIsActive", PolicyIsActive }
            };
            await NavigationService.NavigateAsync("DriverDetailView", navigationParam);
        }

        /// <summary>
        /// Same flow for a vehicle row: it reads the VIN, make and model, vehicle data and ids from
        /// a VehicleDetailsItemViewModel and opens VehiclesDetailsView.
        /// </summary>
        private async Task VehiclesDetailsAsync(object vehicle)
        {
            if (CheckAndAlertIfNoInternetConnection())
            {
                return;
            }
            Analytics.TrackButtonTap("Vehicles Details Button");

            var vin = ((vehicle as ItemTappedEventArgs).Item as VehicleDetailsItemViewModel).VIN;
            var vehicleMakeModel = ((vehicle as ItemTappedEventArgs).Item as VehicleDetailsItemViewModel).VehicleMakeModel;
            var vehicleInfo = ((vehicle as ItemTappedEventArgs).Item as VehicleDetailsItemViewModel).Vehicle;
            var policySummaryId = ((vehicle as ItemTappedEventArgs).Item as VehicleDetailsItemViewModel).PolicySummaryId;
            var nextLevelMappingId = ((vehicle as ItemTappedEventArgs).Item as VehicleDetailsItemViewModel).NextLevelMappingId;

            var navigationParam = new NavigationParameters
            {
                { "VIN", vin },
                { "VehicleMakeModel", vehicleMakeModel },
                { "VehicleInfo", vehicleInfo },
                { "PolicySummaryId", policySummaryId },
                { "NextLevelMappingId", nextLevelMappingId },
                { "PolicyNumber", _policyNumber},
                { "PolicySourceSystem", PolicyDetails.PolicySourceSystem},
                { "PolicyIsActive", PolicyIsActive }
            };
            await NavigationService.NavigateAsync("VehiclesDetailsView", navigationParam);
        }

        /// <summary>
        /// Same flow for a vehicle coverage row. The item is a VehicleCoverageItemModel built in
        /// VehicleCoverageItemList, and its grouped coverages go to VehicleCoverageView under
        /// "VehicleCoverages".
        /// </summary>
        private async Task VehiclesCoverageAsync(object vehicleCoverage)
        {
            if (CheckAndAlertIfNoInternetConnection())
            {
                return;
            }

            Analytics.TrackButtonTap("Vehicles Coverage Button");

            var vin = ((vehicleCoverage as ItemTappedEventArgs).Item as VehicleCoverageItemModel).VinNo;
            var vehicleMakeModel = ((vehicleCoverage as ItemTappedEventArgs).Item as VehicleCoverageItemModel).MakeModel;
            var coverages = ((vehicleCoverage as ItemTappedEventArgs).Item as VehicleCoverageItemModel).Coverages;
            var policySummaryId = ((vehicleCoverage as ItemTappedEventArgs).Item as VehicleCoverageItemModel).PolicySummaryId;
            var nextLevelMappingId = ((vehicleCoverage as ItemTappedEventArgs).Item as VehicleCoverageItemModel).NextLevelMappingId;

            var navigationParam = new NavigationParameters
            {
                { "VIN", vin },
                { "VehicleMakeModel", vehicleMakeModel },
                { "VehicleCoverages", coverages },
                { "PolicySummaryId", policySummaryId },
                { "NextLevelMappingId", nextLevelMappingId },
                { "PolicyNumber", _policyNumber},
                { "PolicySourceSystem", PolicyDetails.PolicySourceSystem},
                { "PolicyIsActive", PolicyIsActive }
            };
            await NavigationService.NavigateAsync("VehicleCoverageView", navigationParam);
        }

        /// <summary>
        /// Switches to the summary tab. Both tab commands set the two flags as a pair, so one is
        /// true and the other false.
        /// </summary>
        private void PolicySummaryAsync()
        {
            Analytics.TrackButtonTap("Policy Summary Tab");
            IsPolicySummaryVisible = true;
            IsCoverageVisible = false;
        }

        /// <summary>
        /// Switches to the coverage tab, mirroring PolicySummaryAsync.
        /// </summary>
        private void CoverageAsync()
        {
            Analytics.TrackButtonTap("Coverage Tab");
            IsPolicySummaryVisible = false;
            IsCoverageVisible = true;
        }

        /// <summary>
        /// After the connection check, sends the documents path through MakePolicyChange.
        /// </summary>
        private async Task ViewDocuments()
        {
            if (CheckAndAlertIfNoInternetConnection())
            {
                return;
            }

            Analytics.TrackButtonTap("view_documents", "Policy", null, true);
            await MakePolicyChange(PolicyChangeType.PolicyDocument);
        }

        /// <summary>
        /// Called from the one-button dialog through _contactAction. It dials the number from
        /// AppResources and reports any dialer failure to analytics instead of throwing.
        /// </summary>
        private void Contact()
        {
            Analytics.TrackButtonTap("Dialog Contact Button");
            try
            {
                _phoneDialer.Open(AppResources.Phone_Number_Value);
            }
            catch (Exception ex)
            {
                Analytics.ReportException(ex, true);
            }
        }

        /// <summary>
        /// Make-changes command: after the connection check, sends the policy info path through
        /// MakePolicyChange.
        /// </summary>
        private async Task GoToWeb()
        {
            if (CheckAndAlertIfNoInternetConnection())
            {
                return;
            }
            await MakePolicyChange(PolicyChangeType.PolicyInfo);
        }

        /// <summary>
        /// Marks the policy detail for polling by its PolicySummaryId, then branches on
        /// PolicySourceSystem. "PolicyOne" shows a dialog with a call option, "AutoPilot" opens an
        /// in-app web page, and any other value opens the AMPExternalLink setting in the system
        /// browser. Nothing happens if details are not loaded.
        /// </summary>
        private async Task MakePolicyChange(PolicyChangeType policyChangeType)
        {
            if (PolicyDetails == null)
                return;

            // The mark is made before any branch, so it is set even when the dialog path is taken.
            _pollingManager.MarkRequestForPolling(PollingRequest.PolicyDetail, PolicyDetails.PolicySummaryId.ToString(), "");
            var path = "";

            // The default case applies only to values outside the enum, which also get
            // "policyinfo".
            switch (policyChangeType)
            {
                case PolicyChangeType.PolicyInfo:
                    path = "policyinfo";
                    break;
                case PolicyChangeType.PolicyDocument:
                    path = "documents";
                    break;
                default:
                    path = "policyinfo";
                    break;
            }

            Analytics.TrackButtonTap("make_Changes", "Policy", null, true);
            if (PolicyDetails.PolicySourceSystem.Equals("PolicyOne"))
            {
                Analytics.TrackButtonTap("california_call", "Policy", null, true);
                {
                    // The dialog receives _contactAction, so its contact option calls Contact on
                    // this view model.
                    DialogService.ShowDialog("DialogWithOneButtonView", new DialogParameters { { "title", AppResources.California_Dialog_Title }, { "message", AppResources.California_Dialog_Description }, { "highlightMessage", AppResources.California_Dialog_Contact_Number }, { "contactAction", _contactAction }, { "okButton", AppResources.California_Dialog_Dismiss_Button } });
                }
            }
            else if (PolicyDetails.PolicySourceSystem.Equals("AutoPilot"))
            {
                // The URL is the PMExternalLink setting with the path appended and then the policy
                // number added as a query pair. Path "documents" and number "123" give the setting
                // followed by "documents&policyNumber=123".
                var url = AppConfigurations.Instance().GetValue("PMExternalLink");
                url += path;
                url = url + "&policyNumber=" + _policyNumber;
                NavigationParameters navigationParam = new NavigationParameters
                { { "Url", url }, { "Title", "Change PolicyInfo" } };
                await NavigationService.NavigateAsync("CustomWebView", navigationParam, true, true);
            }
            else
            {
                // This branch does not use path, so documents and policy info both open the same
                // configured link.
                var url = AppConfigurations.Instance().GetValue("AMPExternalLink");
                await ((Prism.DryIoc.PrismApplication)Application.Current).Container.Resolve<IBrowser>().OpenAsync(url, Xamarin.Essentials.BrowserLaunchMode.SystemPreferred);
            }
        }

        /// <summary>
        /// Recreates the token source that OnDisappearing cleared, runs a deferred load once if one
        /// was flagged, and starts the polling manager on every appearance.
        /// </summary>
        public override void OnAppearing()
        {
            base.OnAppearing();

            if (_cancellationTokenSource == null)
            {
                _cancellationTokenSource = new CancellationTokenSource();
            }

            if (_reloadOnAppearing)
            {
                // The flag is cleared before loading, so a load that gets deferred again can set
                // it back.
                _reloadOnAppearing = false;
                LoadData();
            }

            _pollingManager.Start();
        }
        #endregion //Private Methods

        #region DataProperties
        public CustomCommand ShowIDCardCommand { get; private set; }
        public DelegateCommand<object> DriverDetailsCommand { get; private set; }
        public DelegateCommand<object> VehiclesDetailsCommand { get; private set; }
        public DelegateCommand<object> VehiclesCoverageCommand { get; private set; }
        public CustomCommand PolicySummaryCommand { get; private set; }
        public CustomCommand CoverageCommand { get; private set; }
        public CustomCommand ContactMakeChangesCommand { get; private set; }
        public CustomCommand ViewDocumentCommand { get; private set; }
        public CustomCommand TryAgainPolicyDetailsDataCommand { get; private set; }
        public CustomCommand ReturnToHomeCommand { get; private set; }

        /// <summary>
        /// Bound list sources. LoadData gives each one a new collection before filling it, and
        /// SetProperty raises the change notification for the swap.
        /// </summary>
        public ObservableRangeCollection<DriverDetailsItemViewModel> DriverListSource
        {
            get { return _driverListSource; }
            set { SetProperty(ref _driverListSource, value); }
        }

        public ObservableRangeCollection<VehicleDetailsItemViewModel> VehicleListSource
        {
            get { return _vehicleListSource; }
            set { SetProperty(ref _vehicleListSource, value); }
        }

        public ObservableRangeCollection<PolicyCoverageItemViewModel> PolicyCoverageListSource
        {
            get { return _policyCoverageListSource; }
            set { SetProperty(ref _policyCoverageListSource, value); }
        }

        public ObservableRangeCollection<VehicleCoverageItemModel> VehicleCoverageListSource
        {
            get { return _vehicleCoverageListSource; }
            set { SetProperty(ref _vehicleCoverageListSource, value); }
        }

        public ObservableRangeCollection<VehicleCoverageItemViewModel> VehicleCoverageItemsListSource
        {
            get { return _vehicleCoverageItemsListSource; }
            set { SetProperty(ref _vehicleCoverageItemsListSource, value); }
        }

        private ObservableRangeCollection<DriverDetailsItemViewModel> _driverListSource;
        private ObservableRangeCollection<VehicleDetailsItemViewModel> _vehicleListSource;
        private ObservableRangeCollection<PolicyCoverageItemViewModel> _policyCoverageListSource;
        private ObservableRangeCollection<VehicleCoverageItemModel> _vehicleCoverageListSource;
        private ObservableRangeCollection<VehicleCoverageItemViewModel> _vehicleCoverageItemsListSource;

        /// <summary>
        /// List heights in the same units as the 74 row height, computed as row count times row
        /// height.
        /// </summary>
        public int DriverListHeight
        {
            get { return _driverListHeight; }
            set { SetProperty(ref _driverListHeight, value); }
        }

        public int PolicyCoverageListHeight
        {
            get { return _policyCoverageListHeight; }
            set { SetProperty(ref _policyCoverageListHeight, value); }
        }

        public int VehicleListHeight
        {
            get { return _vehicleListHeight; }
            set { SetProperty(ref _vehicleListHeight, value); }
        }

        public bool IsPolicySummaryVisible
        {
            get { return _isPolicySummaryVisible; }
            set
            {
                SetProperty(ref _isPolicySummaryVisible, value);
            }
        }

        public bool IsCoverageVisible
        {
            get { return _isCoverageVisible; }
            set
            {
                SetProperty(ref _isCoverageVisible, value);
            }
        }

        /// <summary>
        /// These five label properties choose a resource text from the live IsCaUser value. They
        /// have no setter and raise no change notification of their own.
        /// </summary>
        public string ContactMakeChanges
        {
            get { return IsCaUser ? NewAppResources.Policy_Details_Make_Changes_Contacts_Heading_Pop_Up_Automation : NewAppResources.Policy_Details_Make_Changes_Contacts_Heading_Automation; }
        }

        public string DriverMakeChanges
        {
            get { return IsCaUser ? NewAppResources.Policy_Details_Make_Changes_Driver_Heading_Pop_Up_Automation : NewAppResources.Policy_Details_Make_Changes_Driver_Heading_Automation; }
        }

        public string VehiclesMakeChanges
        {
            get { return IsCaUser ? NewAppResources.Policy_Details_Make_Changes_Vehicles_Heading_Pop_Up_Automation : NewAppResources.Policy_Details_Make_Changes_Vehicles_Heading_Automation; }
        }

        public string ViewDocumentsPolicyDetails
        {
            get { return IsCaUser ? NewAppResources.Policy_Details_View_Document_Pop_Up_Automation : NewAppResources.Policy_Details_View_Document_Automation; }
        }

        public string PolicyCoverageMakeChanges
        {
            get { return IsCaUser ? NewAppResources.Policy_Details_Make_Changes_Policy_Coverage_Pop_Up_Heading_Automation : NewAppResources.Policy_Details_Make_Changes_Policy_Coverage_Heading_Automation; }
        }

        /// <summary>
        /// Reads the session profile on each get and treats a missing profile as false.
        /// </summary>
        private bool IsCaUser
        {
            get { return _sessionStore.UserProfile == null ? false : _sessionStore.UserProfile.IsCaUser; }
        }

        public string PolicyNumber { get => _policyNumber; set => SetProperty(ref _policyNumber, value); }
        public bool PolicyIsActive
        {
            get { return _policyIsActive; }
            set
            {
                SetProperty(ref _policyIsActive, value);
            }
        }
        public PolicyDetailsModel PolicyDetails { get => _policyDetails; set => SetProperty(ref _policyDetails, value); }
        public PolicyAndVehicleCoverageModel PolicyCoverages { get => _policyCoverages; set => SetProperty(ref _policyCoverages, value); }
        /// <summary>
        /// Filters the loaded coverages to CovTypeCd "P" on every read. It dereferences
        /// PolicyCoverages.Coverages, so callers check both for null first.
        /// </summary>
        public List<Coverage> PolicyCoverageList { get => PolicyCoverages.Coverages.Select(x => x).Where(x => x.CovTypeCd == "P").ToList(); }

        /// <summary>
        /// Same filter for CovTypeCd "V", the per-vehicle coverages that VehicleCoverageItemList
        /// groups by VIN.
        /// </summary>
        public List<Coverage> VehicleCoverageList { get => PolicyCoverages.Coverages.Select(x => x).Where(x => x.CovTypeCd == "V").ToList(); }
        public string PolicyHeader { get => _policyHeader; set => SetProperty(ref _policyHeader, value); }
        public string PolicyEffectiveText { get => _policyEffectiveText; set => SetProperty(ref _policyEffectiveText, value); }
        public string MailingAddress { get => _mailingAddress; set => SetProperty(ref _mailingAddress, value); }
        public string GaragingAddress { get => _garagingAddress; set => SetProperty(ref _garagingAddress, value); }
        public string CellPhone { get => _cellPhone; set => SetProperty(ref _cellPhone, value); }
        public string EmailAddress { get => _emailAddress; set => SetProperty(ref _emailAddress, value); }
        public string BodilyInjuryPropertyDamage { get => _bodilyInjuryPropertyDamage; set => SetProperty(ref _bodilyInjuryPropertyDamage, value); }
        public string ExcessMedicalPayment { get => _excessMedicalPayment; set => SetProperty(ref _excessMedicalPayment, value); }
        public string UninsurdMotoristsBodilyInjury { get => _uninsurdMotoristsBodilyInjury; set => SetProperty(ref _uninsurdMotoristsBodilyInjury, value); }
        public string AccidentalDeathBenefit { get => _accidentalDeathBenefit; set => SetProperty(ref _accidentalDeathBenefit, value); }
        public string RoadsideAssistance { get => _roadsideAssistance; set => SetProperty(ref _roadsideAssistance, value); }

        /// <summary>
        /// Public snapshot of the profile flag, set in LoadData. It is separate from the private
        /// IsCaUser getter, which reads the profile on every access.
        /// </summary>
        public bool IsCAUser
        {
            get { return _isCAUser; }
            set
            {
                SetProperty(ref _isCAUser, value);
            }
        }

        public bool IsMailingAddressVisible
        {
            get { return _isMailingAddressVisible; }
            set { SetProperty(ref _isMailingAddressVisible, value); }
        }

        public bool IsGargingAddressVisible
        {
            get { return _isGargingAddressVisible; }
            set { SetProperty(ref _isGargingAddressVisible, value); }
        }

        public bool IsCellPhoneVisible
        {
            get { return _isCellPhoneVisible; }
            set
            {
                SetProperty(ref _isCellPhoneVisible, value);
            }
        }

        public bool IsEmailAddressVisible
        {
            get { return _isEmailAddressVisible; }
            set
            {
                SetProperty(ref _isEmailAddressVisible, value);
            }
        }

        public bool IsAccidentalDeathBenefitVisible
        {
            get { return _isAccidentalDeathBenefitVisible; }
            set { SetProperty(ref _isAccidentalDeathBenefitVisible, value); }

        }

        public bool IsRoadsideAssistanceVisible
        {
            get { return _isRoadsideAssistanceVisible; }
            set
            {
                SetProperty(ref _isRoadsideAssistanceVisible, value);
            }
        }

        public bool IsDriverListVisible
        {
            get { return _isDriverListVisible; }
            set
            {
                SetProperty(ref _isDriverListVisible, value);
            }
        }

        public bool IsVehicleListVisible
        {
            get { return _isVehicleListVisible; }
            set
            {
                SetProperty(ref _isVehicleListVisible, value);
            }
        }

        public bool IsPolicyCoverageListVisible
        {
            get { return _isPolicyCoverageListVisible; }
            set
            {
                SetProperty(ref _isPolicyCoverageListVisible, value);

            }
        }

        public bool IsVehicleCoverageListVisible
        {
            get { return _isVehicleCoverageListVisible; }
            set
            {
                SetProperty(ref _isVehicleCoverageListVisible, value);
            }
        }

        /// <summary>
        /// Separator flags set by the Bind methods, based on the visibility of the contact fields
        /// bound before them.
        /// </summary>
        public bool IsBoxViewPrimaryPhoneVisible
        {
            get { return _isBoxViewPrimaryPhoneVisible; }
            set { SetProperty(ref _isBoxViewPrimaryPhoneVisible, value); }
        }

        public bool IsBoxViewGaragingAddressVisible
        {
            get { return _isBoxViewGaragingAddressVisible; }
            set { SetProperty(ref _isBoxViewGaragingAddressVisible, value); }
        }

        public bool IsBoxViewMailingAddressVisible
        {
            get { return _isBoxViewMailingAddressVisible; }
            set { SetProperty(ref _isBoxViewMailingAddressVisible, value); }
        }

        public bool IsBoxViewAccidentalDeathBenefitVisible
        {
            get { return _isBoxViewAccidentalDeathBenefitVisible; }
            set { SetProperty(ref _isBoxViewAccidentalDeathBenefitVisible, value); }
        }

        public bool IsBoxViewUninsuredMotoristBodilyInJuryVisible
        {
            get { return _isBoxViewUninsuredMotoristBodilyInJuryVisible; }
            set { SetProperty(ref _isBoxViewUninsuredMotoristBodilyInJuryVisible, value); }
        }

        private int _driverListHeight;
        private int _policyCoverageListHeight;
        private int _vehicleListHeight;
        private bool _isPolicySummaryVisible;
        private bool _isCoverageVisible;
        private string _policyNumber;
        private bool _policyIsActive;
        private PolicyDetailsModel _policyDetails;
        private PolicyAndVehicleCoverageModel _policyCoverages;
        private string _policyHeader;
        private string _policyEffectiveText;
        private string _mailingAddress;
        private string _garagingAddress;
        private string _cellPhone;
        private string _emailAddress;
        private string _bodilyInjuryPropertyDamage = string.Empty;
        private string _excessMedicalPayment = string.Empty;
        private string _uninsurdMotoristsBodilyInjury = string.Empty;
        private string _accidentalDeathBenefit = string.Empty;
        private string _roadsideAssistance = string.Empty;
        private bool _isCAUser;
        private bool _isMailingAddressVisible;
        private bool _isGargingAddressVisible;
        private bool _isCellPhoneVisible;
        private bool _isEmailAddressVisible;
        private bool _isAccidentalDeathBenefitVisible;
        private bool _isRoadsideAssistanceVisible;
        private bool _isDriverListVisible;
        private bool _isVehicleListVisible;
        private bool _isPolicyCoverageListVisible;
        private bool _isVehicleCoverageListVisible;
        private bool _isBoxViewPrimaryPhoneVisible;
        private bool _isBoxViewGaragingAddressVisible;
        private bool _isBoxViewMailingAddressVisible;
        private bool _isBoxViewAccidentalDeathBenefitVisible;
        private bool _isBoxViewUninsuredMotoristBodilyInJuryVisible;
        private readonly IPolicyService _policyService;
        private readonly IPollingManager _pollingManager;
        #endregion //DataProperties
    }
}
