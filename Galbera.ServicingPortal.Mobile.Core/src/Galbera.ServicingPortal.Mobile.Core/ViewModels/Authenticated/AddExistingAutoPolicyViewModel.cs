using System;
using System.Linq;
using System.Threading.Tasks;
using MvvmHelpers;
using Prism;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services.Dialogs;
using Galbera.ServicingPortal.Mobile.Core.Services.Policy;
using Galbera.ServicingPortal.Mobile.Core.Services.Authentication;
using Galbera.ServicingPortal.Mobile.Core.Models;
using Galbera.ServicingPortal.Mobile.Core.Core.Commands;
using Galbera.ServicingPortal.Mobile.Core.Constants;
using System.Threading;
using System.Globalization;
using Galbera.ServicingPortal.Mobile.Core.Exceptions;
using Galbera.ServicingPortal.Mobile.Core.Core.Loggers;
using Galbera.ServicingPortal.Mobile.Core.Resources.Resx;
using Galbera.ServicingPortal.Mobile.Core.Services.Analytics;
using Galbera.ServicingPortal.Mobile.Core.Services.CustomerCommunication;
using Xamarin.Forms;
using Galbera.ServicingPortal.Mobile.Core.Services.ViewStoreRefresh;
using Galbera.ServicingPortal.Mobile.Core.Enums;
using Galbera.ServicingPortal.Mobile.Core.Database.Cache;
using Galbera.ServicingPortal.Mobile.Core.Database.Cache.Interface;
using Galbera.ServicingPortal.Mobile.Core.Core.APIClient;
using Prism.Ioc;

namespace Galbera.ServicingPortal.Mobile.Core.ViewModels
{
    /// <summary>
    /// This class provides the logic for AddExistingAutoPolicyView
    /// </summary>
    public class AddExistingAutoPolicyViewModel : BaseViewModel, INavigationAware
    {
        /// <summary>
        /// IPolicyService object used for getting the list of all undrwritten policies
        /// Provides the implmentation from IPolicyService interface
        /// </summary>
        private readonly IPolicyService _policyService;

        /// <summary>
        /// IB2CAuthenticationService object is used for the authorizing the user
        /// Provides the implmentation from IB2CAuthenticationService interface
        /// </summary>
        readonly IB2CAuthenticationService _b2CAuthenticationService;

        /// <summary>
        /// This object provides the information regarding login and user profile. Creation date, group calling etc
        /// </summary>
        private readonly ISessionStore _sessionStore;

        /// <summary>
        /// Raw text typed in the date field; ValidateDateOfBirth parses it into DOB.
        /// </summary>
        private string _dateOfBirth = string.Empty;

        /// <summary>
        /// Commands for Date of Birth validation
        /// </summary>
        public CustomCommand ValidateDateCommand { get; private set; }

        /// <summary>
        /// string property used to binding the csDOB control
        /// </summary>
        public string DateOfBirth
        {
            get
            {
                return _dateOfBirth;
            }
            set
            {
                // The computed button properties have no setters, so bindings refresh only through
                // these notifications.
                SetProperty(ref _dateOfBirth, value);
                RaisePropertyChanged("AddPolicyEnabled");
                RaisePropertyChanged("AddPolicyButtonColor");
            }
        }

        /// <summary>
        /// Set from the "IsSignUp" navigation parameter and passed through to LinkPolicy.
        /// </summary>
        private bool IsSignUp { get; set; }

        /// <summary>
        /// string property used to binding the entryUnderwrittenNumber control
        /// </summary>
        private string _policyNumber;
        public string PolicyNumber
        {
            get
            {
                return _policyNumber;
            }
            set
            {
                SetProperty(ref _policyNumber, value);
                RaisePropertyChanged("AddPolicyEnabled");
                RaisePropertyChanged("AddPolicyButtonColor");
            }
        }

        /// <summary>
        /// string property used to binding the entryPhone control
        /// </summary>
        private string _email;
        public string Email
        {
            get
            {
                return _email;
            }
            set
            {
                SetProperty(ref _email, value);
                RaisePropertyChanged("AddPolicyEnabled");
                RaisePropertyChanged("AddPolicyButtonColor");
            }
        }

        /// <summary>
        /// string property used to binding the pnPolicyID control
        /// </summary>
        private string _phoneNumber;
        public string PhoneNumber
        {
            get
            {
                return _phoneNumber;
            }
            set
            {
                SetProperty(ref _phoneNumber, value);
                RaisePropertyChanged("AddPolicyEnabled");
                RaisePropertyChanged("AddPolicyButtonColor");
            }
        }

        /// <summary>
        /// Date & Time property used to binding the csDOB control
        /// </summary>
        private DateTime? _dob;
        public DateTime? DOB
        {
            get
            {
                return _dob;
            }
            set
            {
                SetProperty(ref _dob, value);
                RaisePropertyChanged("AddPolicyEnabled");
                RaisePropertyChanged("AddPolicyButtonColor");
            }
        }

        /// <summary>
        /// string property used to binding the pnPolicyID control
        /// </summary>
        private string _zipCode;
        public string ZIPCode
        {
            get
            {
                return _zipCode;
            }
            set
            {
                SetProperty(ref _zipCode, value);
                RaisePropertyChanged("AddPolicyEnabled");
                RaisePropertyChanged("AddPolicyButtonColor");
            }
        }

        /// <summary>
        /// This object provides the information to Hide or Show the Menu based on flag set from session
        /// </summary>
        public bool HasMenu
        {
            get
            {
                return !_sessionStore.NoAttachedPolicy;
            }
        }

        /// <summary>
        /// This boolean property is used to indicate whether the AddPolicy button is enabled
        /// if atleast any one of the identifying fields is entered along with date of birth and ZIP code
        /// </summary>
        public bool AddPolicyEnabled
        {
            get
            {
                return (!string.IsNullOrWhiteSpace(PolicyNumber) || 
                    !string.IsNullOrWhiteSpace(Email) ||
                    !string.IsNullOrWhiteSpace(PhoneNumber)) && DOB.HasValue && !string.IsNullOrWhiteSpace(ZIPCode);
            }
        }

        /// <summary>
        /// This string property is used to indicate the color of the AddPolicyButton
        /// </summary>
        public string AddPolicyButtonColor
        {
            get
            {
                // Same red in both cases; the 66 alpha prefix in ARGB hex is 102/255, about 40%
                // opacity, which gives the disabled look.
                if (AddPolicyEnabled)
                    return "#C42730";
                else
                    return "#66C42730";
            }
        }

        #region Commands

        /// <summary>
        /// ICommand object used to AddPolicyButton item
        /// CommandName : AddPolicyCommand
        /// </summary>
        public CustomCommand AddPolicyCommand { get; private set; }

        /// <summary>
        /// ICommand object used to HELP item
        /// CommandName : HelpCommand
        /// </summary>
        public CustomCommand HelpCommand { get; private set; }

        /// <summary>
        /// ICommand object used to PhoneNumberHelpCommand item
        /// CommandName : PhoneNumberHelpCommand
        /// </summary>
        public CustomCommand PhoneNumberHelpCommand { get; private set; }

        /// <summary>
        /// ICommand object used to EmailHelpCommand item
        /// CommandName : EmailHelpCommand
        /// </summary>
        public CustomCommand EmailHelpCommand { get; private set; }

        private readonly ICustomerCommService _customerCommService;

        bool _byEmail;
        public bool IsEmailVisible
        {
            get
            {
                return _byEmail;
            }
            set
            {
                SetProperty(ref _byEmail, value);
                RaisePropertyChanged(nameof(IsEmailVisible));
            }
        }

        bool _byPolicy;
        public bool IsPolicyNumberVisible
        {
            get
            {
                return _byPolicy;
            }
            set
            {
                SetProperty(ref _byPolicy, value);
                RaisePropertyChanged(nameof(IsPolicyNumberVisible));
            }
        }

        bool _byPhone;
        public bool IsPhoneNumberVisible
        {
            get
            {
                return _byPhone;
            }
            set
            {
                SetProperty(ref _byPhone, value);
                RaisePropertyChanged(nameof(IsPhoneNumberVisible));
            }
        }


        /// <summary>
        /// ICommand object used to Email item
        /// CommandName : ByEmailCommand
        /// </summary>
        public CustomCommand ByEmailCommand { get; private set; }

        /// <summary>
        /// ICommand object used to Policy item
        /// CommandName : ByPolicyCommand
        /// </summary>
        public CustomCommand ByPolicyCommand { get; private set; }

        /// <summary>
        /// ICommand object used to Phone item
        /// CommandName : ByPhoneCommand
        /// </summary>
        public CustomCommand ByPhoneCommand { get; private set; }

       
        /// <summary>
        /// This action performs when user clicks on "ok" button
        /// </summary>
        public Action OkAction { get; set; }

        /// <summary>
        /// CancellationToken object used to implement custom task cancellation. 
        /// </summary>
        CancellationTokenSource _cancellationTokenSource;

        #endregion
        /// <summary>
        /// Constructor which initialize the core dependencys
        /// </summary>
        public AddExistingAutoPolicyViewModel(INavigationService navigationService, IDialogService dialogService, ILogger logger, IPolicyService policyService, IB2CAuthenticationService b2CAuthenticationService, ISessionStore sessionStore, ICustomerCommService customerCommService) : base(navigationService, dialogService, logger)
        {
            _policyService = policyService;
            _b2CAuthenticationService = b2CAuthenticationService;
            _sessionStore = sessionStore;
            _customerCommService = customerCommService;
            Title = "Add Existing Auto Policy";
            AddPolicyCommand = new CustomCommand(async () => { await AddPolicy(); });
            HelpCommand = new CustomCommand(() => { Help(); });
            PhoneNumberHelpCommand = new CustomCommand(() => { PhoneNumberHelp(); });
            EmailHelpCommand = new CustomCommand(() => { EmailHelp(); });
            ByEmailCommand = new CustomCommand(() => { By("Email"); });
            ByPolicyCommand = new CustomCommand(() => { By("Policy"); });
            ByPhoneCommand = new CustomCommand(() => { By("Phone"); });
            // The backing fields are set directly so that no change notifications fire during
            // construction. Policy number is the default mode.
            _byEmail = false;
            _byPolicy = true;
            _byPhone = false;
            ValidateDateCommand = new CustomCommand(() => { ValidateDateOfBirth(); });

            if (_cancellationTokenSource == null)
            {
                _cancellationTokenSource = new CancellationTokenSource();
            }

        }

        /// <summary>
        /// Validates date input by user.
        /// </summary>
        private void ValidateDateOfBirth()
        {
            try
            {

                // Empty input leaves any earlier DOB as it is.
                if (string.IsNullOrEmpty(DateOfBirth))
                {
                    return;
                }

                bool isError = false;

                var dateParts = DateOfBirth.Split('/');

                // Without exactly three parts, DOB is cleared but no alert is shown and the typed
                // text is kept.
                if (dateParts == null || dateParts.Length != 3)
                {
                    isError = true;
                    DOB = null;
                }
                else
                {
                    // Non-numeric parts make Convert.ToInt16 throw, and the catch turns that into
                    // the alert.
                    var month = Convert.ToInt16(dateParts.GetValue(0));
                    var date = Convert.ToInt16(dateParts.GetValue(1));
                    var year = Convert.ToString(dateParts.GetValue(2));


                    if (month <= 0 || month > 12)
                    {
                        isError = true;
                    }

                    // Day 31 passes here for any month. ParseExact then rejects dates like
                    // 02/30/2001, and the catch handles it.
                    if (date <= 0 || date > 31)
                    {
                        isError = true;
                    }

                    // Only the length is checked here, so 0001 passes.
                    if (year.Length != 4)
                    {
                        isError = true;
                    }

                    if (isError)
                    {
                        DOB = null;
                        DateOfBirth = string.Empty;
                        ShowErrorAlert("Please provide valid date of birth.");
                        return;
                    }

                    var enUS = CultureInfo.InvariantCulture;
                    // The input must match MM/dd/yyyy exactly. 2/5/1990 splits into valid parts
                    // but still fails to parse.
                    var isParsed = DateTime.ParseExact(DateOfBirth, "MM/dd/yyyy", enUS);
                    var defaultValue = new DateTime();

                    // 01/01/0001 parses to DateTime's default value and is treated as invalid.
                    if (isParsed == defaultValue)
                    {
                        DOB = null;
                        DateOfBirth = string.Empty;
                        ShowErrorAlert("Please provide valid date of birth.");
                    }
                    else
                    {
                        DOB = isParsed;
                    }
                }
            }
            catch(Exception ex)
            {
                DOB = null;
                DateOfBirth = string.Empty;
                ShowErrorAlert("Please provide valid date of birth.");
                // Bad input is also reported to analytics.
                Analytics.ReportException(ex, true);
            }
        }

        /// <summary>
        /// This method is used to help the user with few tips
        /// </summary>
        void Help()
        {
            DialogService.ShowDialog("DialogWithOneButtonView", new DialogParameters
            {
                { "title", AppResources.Question_Mark_Dialog_Title },
                { "message", AppResources.Question_Mark_Dialog_Description },
                { "okButton", AppResources.Question_Mark_Close_Button }
            });
        }

        /// <summary>
        /// This method is used to help the user with PhoneNumber related tip
        /// </summary>
        void PhoneNumberHelp()
        {
            DialogService.ShowDialog("DialogWithOneButtonView", new DialogParameters
            {
                { "title", AppResources.Question_Mark_Dialog_Title_Phone_Number },
                { "message", AppResources.Question_Mark_Dialog_Description_Phone_Number },
                { "okButton", AppResources.Question_Mark_Close_Button }
            });
        }

        /// <summary>
        /// This method is used to help the user with Email related tip
        /// </summary>
        void EmailHelp()
        {
            DialogService.ShowDialog("DialogWithOneButtonView", new DialogParameters
            {
                { "title", AppResources.Question_Mark_Dialog_Title_Email },
                { "message", AppResources.Question_Mark_Dialog_Description_Email },
                { "okButton", AppResources.Question_Mark_Close_Button }
            });
        }

        /// <summary>
        /// Switching mode clears all three identifiers so that only the chosen one reaches
        /// LinkPolicy; By("Phone") shows only the phone field. Any other value hides all three.
        /// </summary>
        void By(string what)
        {
            this.Email = string.Empty;
            this.PhoneNumber = string.Empty;
            this.PolicyNumber = string.Empty;
            IsEmailVisible = (what == "Email");
            IsPolicyNumberVisible = (what == "Policy");
            IsPhoneNumberVisible = (what == "Phone");
        }

        /// <summary>
        /// This method is used to add a new Policy
        /// </summary>
        private async Task AddPolicy()
        {
            IsBusy = true;
            try
            {
                if (DOB == null)
                {
                    // Thrown so that the catch shows the message; finally still clears IsBusy.
                    throw new CustomSAException("Please select the date!");
                }

                // Returning here still runs finally, so IsBusy is cleared.
                if (CheckAndAlertIfNoInternetConnection())
                {
                    return;
                }

                // All three identifiers are sent. Those not chosen are empty, or null if the mode
                // was never switched.
                var isPolicyAdded = await _policyService.LinkPolicy(
                    policyOrClaimNumber: PolicyNumber,
                    phoneNumber: PhoneNumber,
                    emailId: Email,
                    dateOfBirth: DOB,
                    postalCode: ZIPCode,
                    isSignUp: IsSignUp,
                    linkExisting: true,
                    _cancellationTokenSource.Token);

                // First policy for this user: a view store refresh starts without waiting, then
                // the navigation stack is reset to the tab view.
                if (_sessionStore.NoAttachedPolicy && isPolicyAdded)
                {
                    ((PrismApplicationBase)Xamarin.Forms.Application.Current).Container.Resolve<IViewStoreRefreshManager>().InitiateViewStoreAsync().SafeFireAndForget();
                    // Cleared before navigating, because OnDisappearing signs the user out while
                    // NoAttachedPolicy is still true.
                    _sessionStore.NoAttachedPolicy = !isPolicyAdded;

                    await NavigationService.NavigateAsync("/MenuView/NavigationPage/TabView");

                }
                else if (!_sessionStore.NoAttachedPolicy && isPolicyAdded)
                {
                    //Clearing the Billing Cache so that new policy can show up.
                    ((PrismApplicationBase)Xamarin.Forms.Application.Current).Container.Resolve<ILocalCache>().Empty(CacheKeyConstants.BillingHomeCacheKey);

                    NavigationParameters navigationParameters = new NavigationParameters();
                    navigationParameters.Add("PolicyAddedSuccessfully", isPolicyAdded);
                    // Tells the previous page, through PolicyAddedSuccessfully, that a policy was
                    // added.
                    await NavigationService.GoBackAsync(navigationParameters);
                }
                else if (!isPolicyAdded)
                {
                    // LinkPolicy returned false; thrown so that the catch shows the error.
                    throw new CustomSAException("Error while adding Policy!");
                }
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

        protected override async Task OnBackPressed()
        {
            // A user with no attached policy has nowhere to go back to, so back signs out and
            // resets to the landing page.
            if (_sessionStore.NoAttachedPolicy)
            {
                await _b2CAuthenticationService.SignOutAsync();
                await NavigationService.NavigateAsync("/NavigationPage/LandingView");
            }
            else
            {
                await base.OnBackPressed();
            }
        }

        public override void OnAppearing()
        {
            base.OnAppearing();
            // Recreated here because OnDisappearing drops the source.
            if (_cancellationTokenSource == null)
            {
                _cancellationTokenSource = new CancellationTokenSource();
            }

        }

        /// <summary>
        /// Called when the View is Disappearing on the screen
        /// </summary>
        public override async void OnDisappearing()
        {
            base.OnDisappearing();
            // Dropped so that the next OnAppearing creates a fresh source.
            _cancellationTokenSource = null;
            // Leaving the page without a linked policy ends the session.
            if (_sessionStore.NoAttachedPolicy)
            {
                await _b2CAuthenticationService.SignOutAsync();
            }
        }

        /// <summary>
        /// OnNavigatedTo method
        /// </summary>
        /// <param name="parameters"></param>
        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            if (parameters.ContainsKey("IsSignUp"))
            {
                // Kept from the last navigation that carried the key. The cast throws if the value
                // is not a bool.
                IsSignUp = (bool)parameters["IsSignUp"];
            }                
        }
    }
}
