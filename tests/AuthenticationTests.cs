/*
 * Drives the app through AppSession commands and checks both the rendered screen and the state
 * behind it: the server store's user records, the chat transcript, the app's ISessionStore,
 * Crashes.Errors and DeviceRecorder.Last. Each test builds its own AppSession in a using, so
 * servers, phone and data directory start fresh and are disposed when the test ends. Screens are
 * matched by AppSession.Title, which is the first line starting with "===", and by "[Name] Label:
 * text" lines. Time away is simulated in three steps: a "sleep" command, then moving the stored
 * AppBackgroundTime back, then "resume".
 */
using System;
using System.Linq;
using Galbera.ServicingPortal.Mobile.Core;
using Galbera.ServicingPortal.Mobile.Core.Services.Authentication;
using Microsoft.AppCenter.Crashes;
using Microsoft.Identity.Client;
using Prism.Ioc;
using Xamarin.Essentials;
using Xunit;

namespace Galbera.ServicingPortal.Mobile.Tests
{
    public class AuthenticationTests
    {
        /// <summary>
        /// Carol signs in with no linked policy, so her sign-in lands on AddExistingAutoPolicyView
        /// instead of the dashboard.
        /// </summary>
        const string Carol = "carol@galbera.example";

        /// <summary>
        /// Each '|'-separated date becomes its own "type DOB" command, in order. For
        /// "07/21/1992|13/21/1992" a valid date is typed first and an invalid one second, and the
        /// test data expects the invalid-date error, so the date typed last is the one the app
        /// checks.
        /// </summary>
        static string[] LinkByPolicyNumber(string dob) =>
            ["type Policy Number GAP-400562", ..dob.Split('|').Select(d => $"type DOB {d}"), "type ZIP Code eg. 12345 78701", "tap AddPolicy"];

        /// <summary>
        /// Reads linkedPolicies from Carol's record in the server store, not from the app, so it
        /// shows what the link request actually saved; the null-forgiving operator assumes the
        /// field is always present.
        /// </summary>
        static string[] Linked(AppSession app) =>
            app.Servers.Store.UserByEmail(Carol)["linkedPolicies"]!.AsArray().Select(n => (string)n).ToArray();

        // The app's own session store: the tests move its stored AppBackgroundTime back as the clock would while the phone sleeps.
        static ISessionStore Session => App.AppContainer.Resolve<ISessionStore>();

        /// <summary>
        /// Taps through the chat start and returns the participation id the app stored, which
        /// ChatEnded later looks up in the server transcript.
        /// </summary>
        static string StartChat(AppSession app)
        {
            app.Run("tap ChatButton", "type UserChatName Alice", "tap StartChatButton");
            return Session.ChatSession.ParticipationId;
        }

        /// <summary>
        /// Only the last transcript entry is checked, so any message posted after the end notice
        /// would make this false.
        /// </summary>
        static bool ChatEnded(string participantId) =>
            ((string)Galbera.Servers.Chat.TranscriptOf(participantId).Last()["value"]).Contains("the chat has ended");

        [Fact]
        public void SignInWithEmailAndPasswordOpensTheDashboard()
        {
            using var app = new AppSession();
            var screen = app.SignIn("alice@galbera.example", "Alice#2024");
            // The title holds the page path and ends with ']', so matching on "...View]" pins the
            // innermost page.
            Assert.Contains("TabView > BillingDashBoardView]", AppSession.Title(screen));
            Assert.Contains("Hello, Alice Moreno!", screen);
        }

        [Theory]
        [InlineData("alice@galbera.example", "wrong", "The username or password entered was invalid.")]
        [InlineData("alice@galbera.example", "", "Please enter a username/password to continue.")]
        public void AFailedSignInStaysOnSignInWithTheAppsError(string email, string password, string error)
        {
            using var app = new AppSession();
            var screen = app.SignIn(email, password);
            Assert.Contains("SignInView]", AppSession.Title(screen));
            Assert.Contains("Label: " + error, screen);
        }

        [Fact]
        public void AUserWithNoPolicyIsSentToLinkOneAndLinksIt()
        {
            using var app = new AppSession();
            Assert.Contains("AddExistingAutoPolicyView]", AppSession.Title(app.SignIn(Carol, "Carol#2024")));

            var screen = app.Run(LinkByPolicyNumber("07/21/1992"));
            Assert.Contains("TabView > BillingDashBoardView]", AppSession.Title(screen));
            Assert.Contains("Hello, Carol Nguyen!", screen);
            // Checked on the server side, so a dashboard shown without a saved link would still
            // fail here.
            Assert.Equal(new[] { "GAP-400562" }, Linked(app));
        }

        [Theory]
        [InlineData("07/21/1990", "We could not find a policy matching the details provided.")]
        [InlineData("13/21/1992", "Please provide valid date of birth.")]
        [InlineData("07/21/1992|13/21/1992", "Please provide valid date of birth.")]
        public void WrongLinkDetailsShowTheErrorAndLinkNothing(string dob, string error)
        {
            using var app = new AppSession();
            app.SignIn(Carol, "Carol#2024");
            var screen = app.Run(LinkByPolicyNumber(dob));
            Assert.Contains("AddExistingAutoPolicyView]", AppSession.Title(screen));
            Assert.Contains("[DialogMessage] Label: " + error, screen);
            // Dismisses the dialog, re-enters the ZIP code and submits the same wrong details
            // again; Linked must still be empty after this retry, not only after the first
            // attempt.
            app.Run("tap Ok", "type ZIP Code eg. 12345 78701", "tap AddPolicy");
            Assert.Empty(Linked(app));
        }

        [Fact]
        public void TheMenuOpensEachItemAndSignOutEndsTheChat()
        {
            using var app = new AppSession();
            // The store is shared with the running servers, so the write is made under its Gate
            // lock. It marks Alice as a CA user before she signs in, ahead of the loop below that
            // taps the CA resident items.
            lock (app.Servers.Store.Gate) app.Servers.Store.UserByEmail("alice@galbera.example")["isCAUser"] = true;
            app.SignIn("alice@galbera.example", "Alice#2024");
            var menu = app.Run("tap HamburgerMenuButton");
            Assert.Contains("[UserFullName] Label: Alice Moreno", menu);
            Assert.Contains("[AppVersion] Label: VERSION: 1.0.0(1)", menu);

            foreach (var (item, page) in new[] { ("CAResidentNotice", "california-resident-notice"), ("CAResidentRFI", "california-resident-request"),
                                                 ("PrivacyPolicy", "privacy-policy"), ("TermsOfUse", "terms-of-use") })
            {
                app.Run("tap " + item);
                // Each legal item opens the device browser rather than an app page, so the check
                // uses DeviceRecorder.Last: its Kind and the URL it targeted.
                Assert.Equal("Browser", DeviceRecorder.Last.Kind);
                Assert.Equal("https://www.galbera.example/legal/" + page, DeviceRecorder.Last.Target);
            }
            Assert.Contains("ContactUsView]", AppSession.Title(app.Run("tap ContactUs")));
            // Contact Us leaves the menu, so the menu has to be opened again before My Profile can
            // be tapped.
            Assert.Contains("MyProfileView]", AppSession.Title(app.Run("tap HamburgerMenuButton", "tap MyProfile")));

            var chat = StartChat(app);
            // Sign-out must end a running chat on the chat server as well as clear the login; the
            // chat is started first so both effects can be checked.
            Assert.Contains("[NavigationPage > LandingView]", AppSession.Title(app.Run("tap HamburgerMenuButton", "tap SignOut")));
            Assert.True(ChatEnded(chat));
            Assert.False(Session.IsLoggedIn());
        }

        [Fact]
        public void MyProfileShowsPoliciesAndPaymentMethodsAndAProfileEditEndsWithoutTheBrowser()
        {
            using var app = new AppSession();
            app.SignIn("alice@galbera.example", "Alice#2024");
            app.Run("tap HamburgerMenuButton", "tap MyProfile");

            var policies = app.Run("tap ViewMyPolicies");
            Assert.Contains("PolicyHomeView]", AppSession.Title(policies));
            Assert.Contains("[PolicyNumber] Label: GAP-200871", policies);
            Assert.Contains("PaymentMethodsView]", AppSession.Title(app.Run("back", "tap EditPaymentInformation")));

            app.Run("back");
            foreach (var edit in new[] { "ChangeAccountPassword", "ChangeEmail" })
            {
                // The error count is taken before each tap, so Skip plus Single demands exactly
                // one new crash report per edit. That report must be an MsalClientException, with
                // no dialog shown and the app left on MyProfileView.
                var errors = Crashes.Errors.Count;
                var screen = app.Run("tap " + edit);
                Assert.Contains("MyProfileView]", AppSession.Title(screen));
                Assert.DoesNotContain("--- dialog", screen);
                Assert.IsType<MsalClientException>(Crashes.Errors.Skip(errors).Single().Exception);
            }
            // The failed profile edits must not sign the user out.
            Assert.True(Session.IsLoggedIn());
        }

        [Fact]
        public void ResumingPastTheChatTimeEndsTheChatAndPastTheSessionTimeOpensLanding()
        {
            using var app = new AppSession();
            app.SignIn("alice@galbera.example", "Alice#2024");
            var chat = StartChat(app);

            app.Run("sleep");
            // Eleven minutes away ends the chat but not the session: the app stays on ChatView,
            // the server transcript shows the end notice, and the stored ChatSession is cleared.
            Session.AppBackgroundTime = DateTime.Now.AddMinutes(-11);
            Assert.Contains("ChatView]", AppSession.Title(app.Run("resume")));
            Assert.True(ChatEnded(chat));
            Assert.Null(Session.ChatSession);

            app.Run("sleep");
            // Sixteen minutes is past the session limit, so resume drops to the landing page.
            Session.AppBackgroundTime = DateTime.Now.AddMinutes(-16);
            var landing = app.Run("resume");
            Assert.Contains("[NavigationPage > LandingView]", AppSession.Title(landing));
            Assert.DoesNotContain("SignInFaceId", landing);   // signed in, but this device has no biometric sensor
        }

        /// <summary>
        /// 14 minutes keeps the dashboard and 15 opens landing. Resume runs a moment after
        /// AppBackgroundTime is set, so the 15 case is really just over 15 minutes away.
        /// </summary>
        [Theory]
        [InlineData(14, "TabView > BillingDashBoardView]")]
        [InlineData(15, "[NavigationPage > LandingView]")]
        public void TheSessionEndsOnceTheAppWasAwayForSessionExpireTime(int minutesAway, string page)
        {
            using var app = new AppSession();
            app.SignIn("alice@galbera.example", "Alice#2024");
            app.Run("sleep");
            Session.AppBackgroundTime = DateTime.Now.AddMinutes(-minutesAway);
            Assert.Contains(page, AppSession.Title(app.Run("resume")));
        }

        [Theory]
        [InlineData("SignInApple", "Only loopback redirect uri is supported")]
        [InlineData("SignInGoogle", "Only loopback redirect uri is supported")]
        [InlineData("SignInFacebook", "Only loopback redirect uri is supported")]
        [InlineData("SignInEmail|CreateAccountButton", "To enable the embedded webview")]
        public void InteractiveSignInsEndAtTheMissingBrowserWithTheAppsError(string taps, string error)
        {
            using var app = new AppSession();
            // Every '|'-separated name becomes a tap, so "SignInEmail|CreateAccountButton" opens
            // email sign-in and then taps create account.
            var screen = app.Run(taps.Split('|').Select(t => "tap " + t).ToArray());
            Assert.Contains("[DialogMessage] Label: " + error, screen);
            // Once the error is dismissed the user must not reach the dashboard. The next two
            // asserts check that nothing was stored as signed in and the B2C flow flag stayed
            // false.
            Assert.DoesNotContain("TabView", AppSession.Title(app.Run("tap Ok")));
            Assert.False(Session.IsLoggedIn());
            Assert.False(((App)Xamarin.Forms.Application.Current).AdB2CFlowStarted);
        }

        [Fact]
        public void ForgotPasswordEndsAtTheMissingBrowserAndStaysOnSignIn()
        {
            using var app = new AppSession();
            // Counted before the taps, so only the crash report raised by Forgot Password is
            // checked.
            var errors = Crashes.Errors.Count;
            var screen = app.Run("tap SignInEmail", "tap ForgotPassword");
            Assert.Contains("SignInView]", AppSession.Title(screen));
            Assert.IsType<MsalClientException>(Crashes.Errors.Skip(errors).Single().Exception);
            Assert.False(((App)Xamarin.Forms.Application.Current).AdB2CFlowStarted);
        }
    }
}
