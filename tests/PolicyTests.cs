/*
 * Covers the policy list, policy details, ID cards, the in-app web page and the data refresh that
 * follows a change, by driving AppSession and then reading the server store. Every read of the
 * store's linked policies or refresh tracks is made under its Gate lock. The refresh checks take a
 * snapshot of the tracks before an action. They then require every track started after the
 * snapshot to have been polled at least twice.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Galbera.ServicingPortal.Mobile.Core;
using Galbera.ServicingPortal.Mobile.Core.Services.Authentication;
using Prism.Ioc;
using Xamarin.Essentials;
using Xunit;

namespace Galbera.ServicingPortal.Mobile.Tests
{
    // Policies, policy details, ID cards, the in-app web page and the data refresh that follows changes.
    public class PolicyTests
    {
        const string Alice = "alice@galbera.example", AlicePassword = "Alice#2024";

        /// <summary>
        /// Copies the policy numbers into an array inside the lock, so the caller never enumerates
        /// the store's live collection after the lock is released.
        /// </summary>
        static string[] Linked(AppSession app, string email)
        {
            lock (app.Servers.Store.Gate)
                return app.Servers.Store.Linked(app.Servers.Store.UserByEmail(email)).Select(p => (string)p["policyNumber"]).ToArray();
        }

        static Dictionary<string, int> Tracks(AppSession app)
        {
            // Returns a copy of the track-to-poll-count map, so later polls by the app cannot
            // change the snapshot.
            lock (app.Servers.Store.Gate) return new Dictionary<string, int>(app.Servers.Store.RefreshTracks);
        }

        // The refresh tracks started since `before`, each polled until the server answered Success (its 2nd poll).
        static void AssertNewTracksPolledToDone(AppSession app, Dictionary<string, int> before)
        {
            // Tracks present before the snapshot are ignored even if they are polled again. At
            // least one new track must exist, and a failure message names the track and its poll
            // count.
            var started = Tracks(app).Where(t => !before.ContainsKey(t.Key)).ToList();
            Assert.NotEmpty(started);
            Assert.All(started, t => Assert.True(t.Value >= 2, $"track {t.Key} polled {t.Value} time(s)"));
        }

        [Fact]
        public void PoliciesAreListedTheActiveOneSwitchesAndOneIsRemovedAfterTheConfirmDialog()
        {
            using var app = new AppSession();
            app.SignIn(Alice, AlicePassword);
            var screen = app.Run("tap Policies");
            // The first user has two linked policies, both in force.
            Assert.Contains("List (2 items):", screen);
            Assert.Contains("GAP-200871", screen);
            Assert.Contains("2016 Toyota Camry SE +1 more", screen);
            Assert.DoesNotContain("Inactive Policy", screen); // both policies are in force

            app.Run("tap Home", "tap ViewADifferentPolicy");
            screen = app.Run("tap GAP-200871");
            Assert.Contains("TabView > BillingDashBoardView]", AppSession.Title(screen));
            // After the switch, the dashboard shows the AutoPilot policy's own $89.20 due.
            Assert.Contains("Your payment of $89.20 is due", screen);

            app.Run("tap Policies", "tap EditPolicy", "tap DeleteIcon");
            // Cancel dismisses the confirmation without removing anything, as the two linked
            // policies in the store confirm before Remove is tapped.
            Assert.Contains("Are you sure you want to remove this policy", app.Run("tap Cancel", "tap DeleteIcon"));
            Assert.Equal(2, Linked(app, Alice).Length);

            screen = app.Run("tap Remove");
            Assert.Contains("List (1 items):", screen);
            Assert.DoesNotContain("GPC-100234", screen);
            // Remove unlinks GPC-100234 in the store, leaving only GAP-200871.
            Assert.Equal(new[] { "GAP-200871" }, Linked(app, Alice));
        }

        [Fact]
        public void RemovingTheLastPolicyWarnsAndSendsTheUserToLinkOne()
        {
            using var app = new AppSession();
            app.SignIn("bob@galbera.example", "Bob#2024");
            var screen = app.Run("tap Policies", "tap EditPolicy", "tap DeleteIcon");
            // The second user has a single policy, so its delete warns that it is the last.
            // Removing it leaves nothing linked and opens the add-policy screen.
            Assert.Contains("This is the last policy linked to your account", screen);

            Assert.Contains("[AddExistingAutoPolicyView]", AppSession.Title(app.Run("tap Remove")));
            Assert.Empty(Linked(app, "bob@galbera.example"));
        }

        [Fact]
        public void PolicyDetailsShowDriversVehiclesAndCoveragesAndPolicyCenterChangesOpenTheBrowser()
        {
            using var app = new AppSession();
            app.SignIn(Alice, AlicePassword);
            var screen = app.Run("tap Policies", "tap GPC-100234");
            Assert.Contains("Policy # GPC-100234", screen);
            // The policy lists three drivers, one of them excluded.
            Assert.Contains("[DriverListView] List (3 items):", screen);
            Assert.Contains("Excluded Driver", screen);

            screen = app.Run("tap Luis Moreno");
            Assert.Contains("DriverDetailView]", AppSession.Title(screen));
            Assert.Contains("GA0987122", screen);
            // A vehicle is opened by tapping its year and make, and its detail shows the title
            // owner name.
            Assert.Contains("Title Owner Name", app.Run("tap BackArrow", "tap 2019 Honda"));

            screen = app.Run("tap BackArrow", "tap CoveragesTab");
            Assert.Contains("[PolicyCoverageListView] List (3 items):", screen);
            Assert.Contains("Uninsured Motorist", screen);
            Assert.Contains("[VehicleCoverageListView] List (2 items):", screen);
            screen = app.Run("tap CoveragesVehicleMakeModel");
            Assert.Contains("VehicleCoverageView]", AppSession.Title(screen));
            Assert.Contains("$500 Deductible", screen);
            // The vehicle coverage shows its deductible but no rental reimbursement.
            Assert.DoesNotContain("Rental Reimbursement", screen);

            app.Run("tap BackArrow", "tap PolicySummaryTab", "tap MakeChangesContacts");
            // The Make Changes link is handed to the device browser; Last holds the most recent
            // hand-off.
            Assert.Equal("https://amp.galbera.example/account", DeviceRecorder.Last?.Target);
        }

        [Fact]
        public void PolicyOneChangesAndDocumentsOfferTheCallDialogWhoseNumberOpensTheDialer()
        {
            using var app = new AppSession();
            app.SignIn("bob@galbera.example", "Bob#2024");
            // For GP1-300415, viewing documents shows a one-button dialog with the phone number,
            // and tapping the number itself opens the dialer.
            var screen = app.Run("tap Policies", "tap GP1-300415", "tap ViewDocumentsButton");
            Assert.Contains("--- dialog DialogWithOneButtonView", screen);
            Assert.Contains("please call us at 1-800-555-0142", screen);

            app.Run("tap 1-800-555-0142");
            Assert.Equal("PhoneDialer", DeviceRecorder.Last?.Kind);
            Assert.Equal("1-800-555-0142", DeviceRecorder.Last?.Target);
        }

        [Fact]
        public void IdCardFromTheDashboardFlipsIsSavedAndOpensFromLandingAfterSignOut()
        {
            using var app = new AppSession();
            app.SignIn(Alice, AlicePassword);
            var screen = app.Run("tap ViewInsurancecard");
            // The first view of the card from the dashboard shows the acceptance dialog.
            Assert.Contains("--- dialog IdCardAcceptanceDialogView", screen);

            // Ticking 'Do not show this again' and closing opens the carousel with two cards, the
            // Honda first.
            screen = app.Run("tap Do not show this again", "tap CloseButton");
            Assert.Contains("Carousel (item 1 of 2):", screen);
            Assert.Contains("[YearMakeModelValue] Label: 2019 Honda CR-V EX", screen);
            screen = app.Run("tap FlipIdCardButton");
            Assert.Contains("[FlipIdCardButton] Button: View Front", screen);
            Assert.Contains("Report the claim toll free:", screen);
            // Saving the card for sign-in ticks the checkbox. After sign-out, Landing offers My
            // Insurance Card.
            Assert.Contains("[SaveCardCheckBox] Image: icon_checked", app.Run("tap SaveCardOnSignIn"));

            screen = app.Run("tap HamburgerMenuButton", "tap SignOut", "tap MyInsuranceCard");
            Assert.Contains("[NavigationPage > PolicyIdCardView]", AppSession.Title(screen));
            // The saved card opens from Landing as a single card with no dialog.
            Assert.Contains("Carousel (item 1 of 1):", screen);
            Assert.Contains("4T1BF1FK5GU123456", screen);
            Assert.DoesNotContain("dialog", screen);
        }

        [Fact]
        public void IdCardDialogReturnsUntilTickedAndARemovedCardIsNotOfferedOnLanding()
        {
            using var app = new AppSession();
            app.SignIn(Alice, AlicePassword);
            app.Run("tap Policies", "tap GAP-200871", "tap ViewIdCardButton", "tap CloseButton");
            // Here the dialog is closed without ticking 'Do not show this again', so it returns on
            // the next visit below.
            Assert.Contains("icon_checked", app.Run("tap SaveCardOnSignIn"));

            // The save box stays ticked across visits, and tapping it again unticks it. After
            // sign-out, Landing therefore no longer offers the card.
            var screen = app.Run("tap BackArrow", "tap ViewIdCardButton");
            Assert.Contains("--- dialog IdCardAcceptanceDialogView", screen);
            Assert.Contains("[SaveCardCheckBox] Image: icon_checked", app.Run("tap CloseButton"));
            Assert.Contains("[SaveCardCheckBox] Image: icon_not_checked", app.Run("tap SaveCardOnSignIn"));

            screen = app.Run("tap HamburgerMenuButton", "tap SignOut");
            Assert.Contains("LandingView]", AppSession.Title(screen));
            Assert.DoesNotContain("MyInsuranceCard", screen);
        }

        [Fact]
        public void AutoPilotDocumentsOpenTheInAppWebPageWhoseBackRefreshesTheData()
        {
            using var app = new AppSession();
            app.SignIn(Alice, AlicePassword);
            var screen = app.Run("tap Policies", "tap GAP-200871", "tap ViewDocumentsButton");
            Assert.Contains("[CustomWebView]", AppSession.Title(screen));
            // The page address carries the documents page and the policy number as query
            // parameters.
            Assert.Contains("WebView: https://policy.galbera.example/manage?page=documents&policyNumber=GAP-200871", screen);
            // The renderer heard the page's Url as it was shown: the device's WebView loads it with the signed-in access token.
            var load = screen.Split('\n').Single(l => l.StartsWith(">> JNI android/webkit/WebView.loadUrl(Ljava/lang/String;Ljava/util/Map;)V"));
            Assert.Contains("(\"https://policy.galbera.example/manage?page=documents&policyNumber=GAP-200871\", java/util/HashMap@", load);
            // The last argument is the header map whose Authorization entry holds the session
            // store's access token.
            Assert.EndsWith("({Authorization=" + App.AppContainer.Resolve<ISessionStore>().AccessToken + "}))", load);

            // The snapshot is taken just before leaving the page, so the tracks checked are the
            // ones started by going back.
            var before = Tracks(app);
            screen = app.Run("tap BackArrow");
            Assert.DoesNotContain("WebView.load", screen); // the page left: its renderer is gone before the page's bindings are cleared
            // The three-second wait lets the refresh polls run until the server reports them done.
            Assert.Contains("PolicyDetailsView]", AppSession.Title(app.Run("wait 3")));
            AssertNewTracksPolledToDone(app, before);
        }

        [Fact]
        public void LinkingTheFirstPolicyRefreshesTheDataUntilDone()
        {
            using var app = new AppSession();
            // The third user has no linked policy, so sign-in lands on the add-policy form where
            // the three fields are typed.
            app.SignIn("carol@galbera.example", "Carol#2024");
            var before = Tracks(app);
            var screen = app.Run("type Policy Number GAP-400562", "type Date of Birth 07/21/1992", "type ZIP Code 78701", "tap AddPolicy", "wait 3");
            Assert.Contains("TabView > BillingDashBoardView]", AppSession.Title(screen));
            // The newly linked policy's $64.75 is already past due.
            Assert.Contains("Your payment of $64.75 was due", screen);
            Assert.Equal(new[] { "GAP-400562" }, Linked(app, "carol@galbera.example"));
            AssertNewTracksPolledToDone(app, before);
        }

        [Fact]
        public void PayingRefreshesTheDataUntilDone()
        {
            using var app = new AppSession();
            app.SignIn(Alice, AlicePassword);
            // Waiting first lets the sign-in refresh finish, so its tracks are in the snapshot and
            // do not count as new.
            app.Run("wait 3", "tap Make a payment", "tap CurrentAmount", "tap Credit or Debit Card", "tap 1111");
            var before = Tracks(app);
            // Paying with the saved card ending 1111 and waiting five seconds must start new
            // refresh tracks that each reach their second poll.
            var screen = app.Run("tap AddNewCard", "wait 5");
            Assert.Contains("Payment Complete", screen);
            AssertNewTracksPolledToDone(app, before);
        }
    }
}
