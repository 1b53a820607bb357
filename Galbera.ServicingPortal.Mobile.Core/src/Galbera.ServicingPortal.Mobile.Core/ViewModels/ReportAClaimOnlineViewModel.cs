/*
 * Opens a modal web view that posts a signed token to an external claims site. The command runs
 * GoToReportAClaimOnline, which stores the session's policy number and a mapped source-system code
 * in fields. CreateToken reads those fields, so it must run after they are set. The URL, the
 * form-encoded post data and an auto-submitting HTML form, which signs a token of its own, are
 * passed as navigation parameters to the CustomWebView page.
 */
using System;
using Prism.Navigation;
using System.Threading.Tasks;
using Galbera.ServicingPortal.Mobile.Core.Core.Loggers;
using Galbera.ServicingPortal.Mobile.Core.Core.Commands;
using Galbera.ServicingPortal.Mobile.Core.Services.Authentication;
using Prism.Services.Dialogs;
using Galbera.ServicingPortal.Mobile.Core.Services.Analytics;
using Galbera.ServicingPortal.Mobile.Core.Core.Configurations;
using JWT;
using System.Text;
using JWT.Builder;
using JWT.Algorithms;

namespace Galbera.ServicingPortal.Mobile.Core.ViewModels
{
    public class ReportAClaimOnlineViewModel : BaseViewModel
    {
        #region Fields
        private readonly ISessionStore _sessionStore;

        private string _policyNumber;
        private string _policySourceSystem;
        #endregion

        #region Commands
        public CustomCommand GoToReportAClaimOnlineCommand { get; private set; }

        public ReportAClaimOnlineViewModel(INavigationService navigationService,
                                           IDialogService dialogService,
                                           ILogger logger, ISessionStore sessionStore) : base(navigationService, dialogService, logger)
        {
            GoToReportAClaimOnlineCommand = new CustomCommand(async () => await GoToReportAClaimOnline());

            _sessionStore = sessionStore;
        }

        private async Task GoToReportAClaimOnline()
        {
            // Tracking runs before the connectivity check, so a tap is recorded even when the
            // device is offline.
            Analytics.TrackButtonTap("online_claims", "Claims", null, true);

            // Returns before the fields are touched, so they keep whatever an earlier tap stored.
            if (CheckAndAlertIfNoInternetConnection())
            {
                return;
            }

            // With no user profile, the policy number is null and the source system falls through
            // to the default code.
            _policyNumber = _sessionStore.UserProfile?.PolicyNumber;
            string policySourceSystem = _sessionStore.UserProfile?.PolicySourceSystem;
            // Exact, case-sensitive comparison: a name matching neither branch, or null, maps to
            // the default code.
            if (policySourceSystem == "PolicyCenter")
            {
                _policySourceSystem = "SAPC";
            }
            else if (policySourceSystem == "AutoPilot")
            {
                _policySourceSystem = "SAAP";
            }
            else
            {
                _policySourceSystem = "SAP1";
            }

            // Modal to load URL
            string url = AppConfigurations.Instance().GetValue("MyClaimCenterExternalLink");

            // Signed with the field values just set; calling it before the mapping would embed
            // stale or null claims.
            var token = CreateToken();
            // Token Data
            var postData = $"ApplicationName=ExampleClaimsApp&Token={token}";

            NavigationParameters navigationParameters = new NavigationParameters();
            navigationParameters.Add("Title", "Submit A Claim Online");
            navigationParameters.Add("Url", url);
            navigationParameters.Add("PostData", postData);
            // CreateSubmitForm calls CreateToken again, so the form carries its own token,
            // separate from the one in postData.
            navigationParameters.Add("Html", CreateSubmitForm(url));

            await NavigationService.NavigateAsync("CustomWebView",
                            navigationParameters, useModalNavigation: true, animated: true);
        }

        private string CreateSubmitForm(string url)
        {
            var sb = new StringBuilder();

            sb.Append("<html>");
            // The onload handler submits the form as soon as the page loads, posting the hidden
            // fields to the URL without user action.
            sb.AppendFormat("<body onload='document.forms[\"form\"].submit()'>");
            sb.AppendFormat("<form name='form' action='{0}' method='post'>", url);
            sb.AppendFormat("<input type='hidden' name='{0}' value='{1}'>", "ApplicationName", "ExampleClaimsApp");
            sb.AppendFormat("<input type='hidden' name='{0}' value='{1}'>", "Token", CreateToken());
            sb.Append("</form>");
            sb.Append("</body>");
            sb.Append("</html>");

            return sb.ToString();
        }

        private string CreateToken()
        {
            // Signed with HMAC-SHA256 using the configured secret; the receiving site needs the
            // same secret to verify it.
            return new JwtBuilder()
                .WithAlgorithm(new HMACSHA256Algorithm()) // symmetric
                .WithSecret(AppConfigurations.Instance().GetValue("MyClaimCenterSecret"))
                .AddClaim("PolicyNumber", _policyNumber)
                .AddClaim("PolicySystem", _policySourceSystem)
                .AddClaim("ReturnUrl", "https://www.insurer.example")
                .Encode();
        }

        #endregion
    }
}
