/*
 * View model for the sign-in screen that ties username and password fields to validation rules and
 * to the B2C authentication service. On construction it attaches the rules, restores the
 * remember-me flag and saved username from preferences and secure storage, and builds commands for
 * sign-in, sign-up, showing the password and the forgotten username and password flows. Sign-in
 * validates both fields, checks connectivity, authenticates, stores the username if asked, then
 * resets navigation to the menu with tabs. Depending on the error, a failure shows an inline
 * message, redirects to linking a policy or raises an alert. Sign-up and forgot-password set the
 * app-wide AdB2CFlowStarted flag while they run and clear it afterwards.
 */
using Galbera.ServicingPortal.Mobile.Core.Exceptions;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Threading.Tasks;
using Galbera.ServicingPortal.Mobile.Core.Services.Authentication;
using Microsoft.Identity.Client;
using Prism.Navigation;
using Xamarin.Forms;
using Galbera.ServicingPortal.Mobile.Core.Services.Preferences;
using Galbera.ServicingPortal.Mobile.Core.Services.Analytics;
using Galbera.ServicingPortal.Mobile.Core.Core.Commands;
using Galbera.ServicingPortal.Mobile.Core.Services.Keyboard;
using Prism.Ioc;
using Prism.DryIoc;
using Galbera.ServicingPortal.Mobile.Core.Views;
using Galbera.ServicingPortal.Mobile.Core.Views.Templates;
using Galbera.ServicingPortal.Mobile.Core.Validation;
using Galbera.ServicingPortal.Mobile.Core.Database.Cache.Interface;
using Galbera.ServicingPortal.Mobile.Core.Services.UserMigration;
using Prism.Services.Dialogs;
using Galbera.ServicingPortal.Mobile.Core.Database.Cache;
using Galbera.ServicingPortal.Mobile.Core.Core.Loggers;

namespace Galbera.ServicingPortal.Mobile.Core.ViewModels.Authentication
{
    public class SignInViewModel : BaseViewModel
    {
        //Repository
        readonly IB2CAuthenticationService _b2CAuthenticationService;
        readonly ISessionStore _sessionStore;
        readonly IApplicationPreferenceService _applicationPreferenceService;
        /// <summary>
        /// Holds the remembered username under the "Username" key; it is written after sign-in
        /// attempts and deleted when RememberMe is turned off.
        /// </summary>
        readonly ISecureCache _secureCache;

        //Services
        readonly IKeyboardService _keyboardService;
        readonly IUserMigrationService _userMigrationService;

        //Database
        readonly ILocalCache _localCache;

        /// <summary>
        /// Backing copy for Email, though the Email getter reads Username.Value instead of this
        /// field.
        /// </summary>
        private string _email;
        private bool _rememberMe;
        private bool _isProcessing;
        private bool _shouldShowError;
        private string _errorMessage;

        public string Email
        {
            // Reads from Username.Value, so text set there directly, as during restore, shows here
            // as well.
            get => Username.Value;
            set
            {
                string value2 = value;
                value2 = value2.Replace(" ", string.Empty).Trim();
                SetProperty(ref _email, value2);
                Username.Value = value2;
                // Raised unconditionally because SetProperty does not notify when the cleaned text
                // equals the stored copy.
                RaisePropertyChanged();
            }
        }

        private ValidatableObject<string> _username = new ValidatableObject<string>();

        public ValidatableObject<string> Username
        {
            get => _username;
            set => SetProperty(ref _username, value);
        }

        private ValidatableObject<string> _password = new ValidatableObject<string>();

        public ValidatableObject<string> Password
        {
            get => _password;
            set => SetProperty(ref _password, value);
        }

        /// <summary>
        /// Starts true so the password is masked when the screen first shows.
        /// </summary>
        private bool _hidePassword = true;

        public bool HidePassword
        {
            get => _hidePassword;
            set
            {
                SetProperty(ref _hidePassword, value);
                // EyeSource and ShowOrHidePassword are derived from HidePassword, so they are
                // announced again whenever it is set.
                RaisePropertyChanged(nameof(EyeSource));
                RaisePropertyChanged(nameof(ShowOrHidePassword));
            }
        }

        /// <summary>
        /// Persisted to preferences on every set, including the restore during construction.
        /// </summary>
        public bool RememberMe
        {
            get => _rememberMe;
            set
            {
                SetProperty(ref _rememberMe, value);
                _applicationPreferenceService.RememberMe = value;

                // Unchecking deletes the stored username at once instead of waiting for the next
                // sign-in.
                if (!value)
                {
                    _secureCache.DeleteKey("Username");
                }
            }
        }

        public bool IsProcessing
        {
            get => _isProcessing;
            set => SetProperty(ref _isProcessing, value);
        }

        public string EyeSource
        {
            // Icon name for the toggle: icon_hide while the password is masked, icon_show while it
            // is visible.
            get
            {
                if (!HidePassword)
                {
                    return "icon_show";
                }
                else
                {
                    return "icon_hide";
                }
            }
        }

        public string ShowOrHidePassword
        {
            // Label offers the opposite of the current state, for example "Show Password" while
            // the password is masked.
            get
            {
                if (!HidePassword)
                {
                    return "Hide Password";
                }
                else
                {
                    return "Show Password";
                }
            }
        }

        public bool ShouldShowError
        {
            get => _shouldShowError;
            set => SetProperty(ref _shouldShowError, value);
        }

        public string ErrorMessage
        {
            get => _errorMessage;
            set => SetProperty(ref _errorMessage, value);
        }

        public CustomCommand ShowPasswordCommand { get; private set; }
        public CustomCommand SignInCommand { get; private set; }
        public CustomCommand SignUpCommand { get; private set; }
        public CustomCommand ForgotUserNameCommand { get; private set; }
        public CustomCommand ForgotPasswordCommand { get; private set; }

        public SignInViewModel(
            INavigationService navigationService,
            IDialogService dialogService,
            ILogger logger,
            IB2CAuthenticationService b2CAuthenticationService,
            ISessionStore sessionStore,
            IApplicationPreferenceService applicationPreferenceService,
            ISecureCache secureCache)
            : base(navigationService, dialogService, logger)
        {
            _b2CAuthenticationService = b2CAuthenticationService;
            _sessionStore = sessionStore;
            _applicationPreferenceService = applicationPreferenceService;
            _secureCache = secureCache;

            // Assumes Application.Current is a PrismApplication; these three services come from
            // its container rather than through constructor parameters.
            _keyboardService = ((PrismApplication)Application.Current).Container.Resolve<IKeyboardService>();
            _userMigrationService = ((PrismApplication)Application.Current).Container.Resolve<IUserMigrationService>();
            _localCache = ((PrismApplication)Application.Current).Container.Resolve<ILocalCache>();

            AddValidations();
            // Called without await, so the saved username may arrive after the constructor
            // returns, while RememberMe is set before the first await.
            CheckSavedUserInfo();

            ShowPasswordCommand = new CustomCommand(() =>
            {
                ShowPassword();
            });

            SignInCommand = new CustomCommand(async () =>
            {
                await SignInAsync();
            });

            SignUpCommand = new CustomCommand(async () =>
            {
                await SignUpAsync();
            });

            ForgotPasswordCommand = new CustomCommand(async () =>
            {
                await ForgotPasswordAsync();
            });

            ForgotUserNameCommand = new CustomCommand(async () =>
            {
                await ForgotUserNameAsync();
            });


            Title = "Sign In Screen";
        }

        /// <summary>
        /// The username must be non-blank and a well-formed email address; the password here only
        /// needs to be non-blank.
        /// </summary>
        private void AddValidations()
        {
            Username.Validations.Add(new IsNotNullOrEmptyRule<string>
            {
                ValidationMessage = "Username cannot be empty",
            });

            Username.Validations.Add(new IsValidEmailRule<string>
            {
                ValidationMessage = "Email is not valid",
            });


            Password.Validations.Add(new IsNotNullOrEmptyRule<string>
            {
                ValidationMessage = "Password cannot be empty",
            });
        }

        /// <summary>
        /// Both fields are validated before the results are combined, so both refresh their Errors
        /// and IsValid; using &amp;&amp; on the calls directly would skip the password when the
        /// username fails.
        /// </summary>
        private bool AreAllFieldsValid()
        {
            var isValidUsername = Username.Validate();
            var isValidPassword = Password.Validate();

            return isValidUsername && isValidPassword;
        }

        /// <summary>
        /// Assigns Username.Value directly rather than going through Email, so the restored text
        /// skips the space stripping.
        /// </summary>
        private async Task CheckSavedUserInfo()
        {

            RememberMe = _applicationPreferenceService.RememberMe;
            Username.Value = await _secureCache.GetSecureTextAsync("Username");
        }

        private void ShowPassword()
        {
            Analytics.TrackButtonTap("Show Hide Password Button");

            HidePassword = !HidePassword;
        }

        /// <summary>
        /// A validation failure stops here with an inline message before IsBusy is set, so the busy
        /// state never shows for that case.
        /// </summary>
        private async Task SignInAsync()
        {
            _keyboardService.HideKeyboard();

            Analytics.TrackButtonTap("Sign In Button");
            ShouldShowError = false;

            if (!AreAllFieldsValid())
            {
                ShouldShowError = true;
                ErrorMessage = "Please enter a username/password to continue.";
                return;
            }

            // Set before the try so the finally always resets it, including the early return when
            // there is no connection.
            IsBusy = true;

            try
            {
                if (CheckAndAlertIfNoInternetConnection())
                    return;

                // Trimmed again because Username.Value can be set without going through Email's
                // cleaning, as the restore does.
                await _b2CAuthenticationService.SignInAsync(Username.Value?.Trim(), Password.Value);

                if (RememberMe)
                {
                    await _secureCache.SetSecureTextAsync("Username", Username.Value);
                }

                // The leading slash makes this an absolute navigation that replaces the stack, so
                // back does not return to sign-in.
                await NavigationService.NavigateAsync($"/{nameof(MenuView)}/NavigationPage/{nameof(TabView)}");

            }
            catch (CustomB2CException cb2cex)
            {
                // Unlike the MsalException path, this error path still stores the username when
                // RememberMe is on.
                if (RememberMe)
                {
                    await _secureCache.SetSecureTextAsync("Username", Username.Value);
                }

                Analytics.ReportException(cb2cex, true);

                // Only NoAttachedAccount is handled; other codes are reported but leave the user
                // here with no message.
                switch (cb2cex.Code)
                {
                    case AuthenticationErrorCode.NoAttachedAccount:
                        // Records in the shared session store that no policy is attached before
                        // redirecting to the add-existing-policy page.
                        _sessionStore.NoAttachedPolicy = true;

                        await NavigationService.NavigateAsync($"/{nameof(NavigationPage)}/{nameof(AddExistingAutoPolicyView)}");
                        break;
                }
            }
            catch (MsalException)
            {
                // MSAL failures are shown inline as bad credentials instead of in an alert.
                ShouldShowError = true;
                ErrorMessage = "The username or password entered was invalid.";
            }
            catch (Exception ex)
            {
                // Any other failure shows its raw message in an alert and is reported.
                ShowErrorAlert(ex.Message);
                Analytics.ReportException(ex, true);
            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// Uses IsProcessing instead of IsBusy; the finally clears it and the B2C flow flag, even
        /// after the no-connection return.
        /// </summary>
        private async Task SignUpAsync()
        {
            Analytics.TrackButtonTap("Create An Account Button");
            ((App)Application.Current).AdB2CFlowStarted = true;

            try
            {
                if (CheckAndAlertIfNoInternetConnection())
                    return;
                IsProcessing = true;

                await _b2CAuthenticationService.SignUpAsync();

                // Navigates only if the sign-up left a logged-in session; otherwise the user stays
                // on this screen.
                if (_sessionStore.IsLoggedIn())
                {
                    await NavigationService.NavigateAsync($"/{nameof(NavigationPage)}/{nameof(DashboardView)}");
                }
            }
            catch (CustomB2CException cb2cex)
            {
                Analytics.ReportException(cb2cex, false);

                switch (cb2cex.Code)
                {
                    case AuthenticationErrorCode.NoAttachedAccount:
                        var parameters = new NavigationParameters();
                        // Passes IsSignUp=true, which the sign-in redirect to the same page does
                        // not send.
                        parameters.Add("IsSignUp", true);

                        _sessionStore.NoAttachedPolicy = true;
                        await NavigationService.NavigateAsync($"/{nameof(NavigationPage)}/{nameof(AddExistingAutoPolicyView)}", parameters);
                        break;
                }
            }
            catch (Exception ex)
            {
                // Error text that contains AADB2C90091 is shown as a user cancellation instead of
                // the raw message.
                if (ex.Message.Contains("AADB2C90091"))
                {
                    ShowErrorAlert("User Cancelled The Sign-up Process!");
                }
                else
                {
                    ShowErrorAlert(ex.Message);
                }

                Analytics.ReportException(ex, true);
            }
            finally
            {
                ((App)Application.Current).AdB2CFlowStarted = false;
                IsProcessing = false;
            }
        }

        /// <summary>
        /// Unlike the password flow, this flow tracks no button tap and leaves AdB2CFlowStarted
        /// unset; errors are shown in an alert and reported.
        /// </summary>
        private async Task ForgotUserNameAsync()
        {
            try
            {
                if (CheckAndAlertIfNoInternetConnection())
                    return;
                await _b2CAuthenticationService.ForgetUsernameAsync();
            }
            catch (Exception ex)
            {
                ShowErrorAlert(ex.Message);
                Analytics.ReportException(ex, true);
            }
        }

        /// <summary>
        /// Errors are only reported, never shown to the user; the flow flag is cleared in the
        /// finally whatever the outcome.
        /// </summary>
        private async Task ForgotPasswordAsync()
        {
            Analytics.TrackButtonTap("Forgot Password Button");

            ((App)Application.Current).AdB2CFlowStarted = true;

            try
            {
                if (CheckAndAlertIfNoInternetConnection())
                    return;
                await _b2CAuthenticationService.ForgetPasswordAsync();
            }
            catch (Exception ex)
            {
                Analytics.ReportException(ex, true);
            }
            finally
            {
                ((App)Application.Current).AdB2CFlowStarted = false;
            }
        }

        /// <summary>
        /// Gives the dialog's OK action an entry point that starts the forgot-password flow.
        /// </summary>
        private async Task ResetPasswordAsync()
        {
            await ForgotPasswordAsync();
        }

        /// <summary>
        /// The async lambda becomes a plain Action, so the dialog runs it without awaiting the
        /// reset flow.
        /// </summary>
        private void ShowResetPasswordAlert(string message)
        {
            Action okAction = async () =>
            {
                await ResetPasswordAsync();
            };

            var dialogParams = new DialogParameters
                {
                    {"title", "Reset Password"},
                    {"message", message},
                    {"okButton", "Ok"},
                    {"okAction", okAction}
                };

            // Passing null as the callback means nothing runs here when the dialog closes.
            DialogService.ShowDialog(nameof(DialogWithOneButtonView), dialogParams, null);
        }

    }
}
