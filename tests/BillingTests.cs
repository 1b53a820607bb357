/*
 * Drives the app's billing screens end to end through `AppSession`, then checks both the rendered
 * screen text and the store data. Each test builds its own session, and any store edits it makes
 * happen before signing in. It then sends "tap", "type", "wait" and "back" commands through
 * `app.Run` and asserts on the screen text each call returns. The `Policy`, `Methods` and
 * `Billing` helpers read a policy's JSON by its number, and `Settled` waits out a payment's
 * outcome screen.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using System.Text.Json.Nodes;
using Xamarin.Essentials;
using Xunit;

namespace Galbera.ServicingPortal.Mobile.Tests
{
    // Jobs 7-12: the home dashboard, paying by saved card, new card or checking account, payment history, managing payment methods.
    public class BillingTests
    {
        /// <summary>
        /// Alice's login, used by most tests; her first dashboard is for policy GPC-100234, whose
        /// seeded amount due is $142.50.
        /// </summary>
        const string Alice = "alice@galbera.example", AlicePassword = "Alice#2024";

        /// <summary>
        /// `First` throws `InvalidOperationException` when no policy has this number, so a mistyped
        /// number fails the test here rather than later.
        /// </summary>
        static JsonObject Policy(AppSession app, string number) =>
            app.Servers.Store.Policies.First(p => (string)p["policyNumber"] == number);

        /// <summary>
        /// `AsArray` throws on a node that is not an array, so this expects the policy to carry a
        /// "paymentMethods" array.
        /// </summary>
        static JsonArray Methods(AppSession app, string number) => Policy(app, number)["paymentMethods"].AsArray();

        static JsonObject Billing(AppSession app, string number) => Policy(app, number)["billing"].AsObject();

        // Waits up to 10 s for the payment's outcome (the app polls it once a second, then shows it after 2 s).
        static string Settled(AppSession app)
        {
            // The test "Label: Return to" matches both "Return to Home" and "Return to Payment
            // Methods", so the loop stops on success and on decline alike. After ten waits it
            // returns whatever is showing and leaves the caller's assertion to fail.
            for (int i = 0; i < 10 && !app.Screen.Contains("Label: Return to"); i++) app.Run("wait 1");
            return app.Screen;
        }

        // Signs Alice in and makes her AutoPilot policy the active one.
        static string SignInOnAutoPilot(AppSession app)
        {
            app.SignIn(Alice, AlicePassword);
            // Switches through the policy picker and returns the screen shown after the switch.
            return app.Run("tap ViewADifferentPolicy", "tap GAP-200871");
        }

        [Fact]
        public void DashboardShowsTheAmountDueItsDateAndTheActionThatFits()
        {
            using var app = new AppSession();
            var screen = app.SignIn(Alice, AlicePassword);
            // Checks the store's 142.5 formatted as currency in the due message.
            Assert.Contains("Label: Your payment of $142.50 is due in", screen);
            Assert.Contains("Label: 5 Days", screen);
            Assert.Contains("BillPaymentAmountView]", AppSession.Title(app.Run("tap Make a payment")));
        }

        /// <summary>
        /// Each row sets status, days until due, amount and the auto-pay flag on GPC-100234, then
        /// expects every '|'-separated fragment on the dashboard. For example, a due date three
        /// days past shows "was due on", "7 Days" and "Make a payment". A zero amount five days out
        /// shows the up-to-date message.
        /// </summary>
        [Theory]
        [InlineData("Active", 0, 142.5, true, "Your payment of $142.50 is due|Today|View auto pay settings")]
        [InlineData("Active", -3, 142.5, false, "was due on|Pay to avoid cancellation in|7 Days|Make a payment")]
        [InlineData("Active", 5, 0, false, "Your account is up-to-date.|Payment History")]
        [InlineData("Active", 20, 142.5, false, "Your account is up-to-date.|Payment History")]
        [InlineData("Cancelled", -20, 142.5, false, "can not be reinstated.|Make a payment|Get a quote")]
        [InlineData("Cancelled", -20, 0, false, "can not be reinstated.|Get a quote|Add Existing Auto Policy")]
        public void DashboardMessageAndActionFollowTheBillingStatus(string status, int dueInDays, double dueAmount, bool autoPay, string shown)
        {
            using var app = new AppSession();
            Policy(app, "GPC-100234")["policyStatus"] = status;
            var billing = Billing(app, "GPC-100234");
            billing["dueInDays"] = dueInDays;
            billing["dueAmount"] = dueAmount;
            billing["isAutoPayEnabled"] = autoPay;
            var screen = app.SignIn(Alice, AlicePassword);
            foreach (var line in shown.Split('|')) Assert.Contains(line, screen);
        }

        [Fact]
        public void CaliforniaUserWithOnlyACancelledPolicyIsBlockedAndCanCall()
        {
            using var app = new AppSession();
            // Setting `isCAUser` on Bob with his only policy cancelled should route sign-in to the
            // block screen rather than the dashboard.
            app.Servers.Store.UserByEmail("bob@galbera.example")["isCAUser"] = true;
            Policy(app, "GP1-300415")["policyStatus"] = "Cancelled";
            var screen = app.SignIn("bob@galbera.example", "Bob#2024");
            Assert.Contains("CaUserCancelledPolicyBlockView", AppSession.Title(screen));
            Assert.Contains("You do not have an active policy", screen);
            // Clearing the recorder ensures `Last` reflects only the device action raised by
            // tapping Call.
            DeviceRecorder.Clear();
            app.Run("tap Call");
            Assert.Equal("PhoneDialer", DeviceRecorder.Last?.Kind);
        }

        [Fact]
        public void PayBySavedCardWithItsFeeLowersTheAmountDueAndShowsInHistory()
        {
            using var app = new AppSession();
            // A $40.00 minimum is set before sign-in. The flow then pays that minimum with saved
            // card 4242, shows a $4.95 fee notice and leaves $49.20 due on the dashboard.
            Billing(app, "GAP-200871")["minimumAmountToPay"] = 40.0;
            SignInOnAutoPilot(app);
            var screen = app.Run("tap Billing", "tap MakePayment", "tap MinimumAmount", "tap Credit", "tap 4242");
            Assert.Contains("subject to a $4.95 third-party processing fee", screen);
            app.Run("tap AddNewCard");
            screen = Settled(app);
            Assert.Contains("Label: Payment Complete", screen);
            Assert.Matches(@"\[PaymentReferenceNumber\] Label: GB\d{8}", screen);
            Assert.Contains("Your payment of $49.20 is due", app.Run("tap Return to Home"));
            screen = app.Run("tap Billing", "tap PaymentHistory");
            Assert.Contains("List (2 items):", screen);
            // Takes the text after the first "-\n" separator of the history list and expects
            // $40.00 paid in it.
            Assert.Contains("[TotalAmountPaidLabel] Label: $40.00", screen.Split("-\n").ElementAt(1));
        }

        [Fact]
        public void ADeclinedCardPaymentShowsItsErrorAndChangesNothing()
        {
            using var app = new AppSession();
            app.SignIn(Alice, AlicePassword);
            // Card 0005 is declined, so the checks below confirm that the amount due and the two
            // history entries stay as seeded.
            app.Run("tap Make a payment", "tap CurrentAmount", "tap Credit", "tap 0005", "tap AddNewCard");
            var screen = Settled(app);
            Assert.Contains("Your payment was unsuccessful. Please verify the payment information", screen);
            Assert.Contains("Return to Payment Methods", screen);
            Assert.Equal(142.5, (double)Billing(app, "GPC-100234")["dueAmount"]);
            Assert.Equal(2, Policy(app, "GPC-100234")["history"].AsArray().Count);
            // On the failure screen, the AddNewCard button leads back to the payment methods view.
            Assert.Contains("PaymentMethodsView]", AppSession.Title(app.Run("tap AddNewCard")));
        }

        /// <summary>
        /// Against the $142.50 due, 150 is accepted and 100 is refused. Zero and the unparsable
        /// "1.2.3" both get the "greater than $0" message.
        /// </summary>
        [Theory]
        [InlineData("150", "PaymentMethodsView]")]
        [InlineData("100", "The amount entered must be greater than the current amount due.")]
        [InlineData("0", "You must have a payment amount greater than $0")]
        [InlineData("1.2.3", "You must have a payment amount greater than $0")]
        public void ACustomAmountBelowTheAmountDueIsRefused(string amount, string shown)
        {
            using var app = new AppSession();
            app.SignIn(Alice, AlicePassword);
            Assert.Contains(shown, app.Run("tap Make a payment", $"type CustomAmount {amount}", "tap CustomAmountLabel"));
        }

        [Fact]
        public void AddANewCardMaskedTokenizedAndSavedThenPayWithIt()
        {
            using var app = new AppSession();
            app.SignIn(Alice, AlicePassword);
            // Ticking `SaveCardCheckbox` should make the card a saved method rather than a
            // one-time one. That is checked below through the missing "oneTime" field and the
            // stored token.
            var screen = app.Run("tap Make a payment", "tap CurrentAmount", "tap Credit", "tap Add New Card",
                "type CardNumber 5555555555554444", "type ExpirationDate 09/2031", "type ZipCode 03301", "tap SaveCardCheckbox");
            // Before saving, the entry already masks all but the last four digits.
            Assert.Contains("[CardNumber] Entry 'Card Number': ************4444", screen);
            screen = app.Run("tap Save Card");
            Assert.Contains("[CardNumber] Label: ************4444", screen);
            var card = Methods(app, "GPC-100234").Single(m => (string)m["number"] == "4444");
            Assert.Equal("MasterCard", (string)card["cardType"]);
            Assert.Equal("03301", (string)card["zipCode"]);
            Assert.Null(card["oneTime"]);
            // The saved method's token must be a key in the store's `CardTokens`.
            Assert.True(app.Servers.Store.CardTokens.ContainsKey((string)card["token"]));
            app.Run("tap AddNewCard");
            Assert.Contains("Label: Payment Complete", Settled(app));
            Assert.Equal(0, (double)Billing(app, "GPC-100234")["dueAmount"]);
        }

        [Theory]
        [InlineData("CardNumber 4111111111111112", "Invalid card number. Please check your card")]
        [InlineData("CardNumber 411111111111", "Invalid card number. Please check your card number and try again.")]
        [InlineData("ExpirationDate 01/2020", "Please provide valid credit card expiration date.")]
        [InlineData("ExpirationDate 13/2031", "Please provide valid credit card expiration date.")]
        public void AWrongCardNumberOrExpiryShowsItsError(string typed, string error)
        {
            using var app = new AppSession();
            app.SignIn(Alice, AlicePassword);
            var screen = app.Run("tap Make a payment", "tap CurrentAmount", "tap Credit", "tap Add New Card", "type " + typed);
            Assert.Contains("Label: " + error, screen);
            // After a rejected entry, the card number is not shown masked.
            Assert.DoesNotContain("Entry 'Card Number': ****", screen);
        }

        [Fact]
        public void PayByANewCheckingAccountAfterTheRoutingLookupAndAchCheck()
        {
            using var app = new AppSession();
            app.SignIn(Alice, AlicePassword);
            // Routing 123456789 is rejected. 021000021 then resolves to a bank name shown on
            // screen and later saved with the account.
            var screen = app.Run("tap Make a payment", "tap CurrentAmount", "tap Checking", "tap Add different checking account",
                "type Routing 123456789");
            Assert.Contains("Label: Invalid routing number entered", screen);
            Assert.Contains("Label: Financial institution: JPMorgan Chase Bank", app.Run("type Routing 021000021"));
            // A two-digit account number fails verification with a dialog. "Ok" closes it before
            // the valid details are entered.
            screen = app.Run("type AccountNumber 12", "tap SaveAccount");
            Assert.Contains("We could not verify this bank account.", screen);
            screen = app.Run("tap Ok", "type NameOnAccount Cher", "type AccountNumber 000987654321", "tap SaveCardCheckbox", "tap SaveAccount");
            Assert.Contains("Label: Account ending in 4321", screen);
            Assert.Equal("JPMorgan Chase Bank", (string)Methods(app, "GPC-100234").Single(m => (string)m["number"] == "4321")["bank"]);
            app.Run("tap ConfirmPayment");
            screen = Settled(app);
            Assert.Contains("Label: Payment Complete", screen);
            Assert.Equal(0, (double)Billing(app, "GPC-100234")["dueAmount"]);
        }

        [Fact]
        public void PaymentHistoryListsThePaymentsNewestFirst()
        {
            using var app = new AppSession();
            app.SignIn(Alice, AlicePassword);
            var screen = app.Run("tap Billing", "tap PaymentHistory");
            Assert.Contains("PaymentHistoryView]", AppSession.Title(screen));
            Assert.Contains("List (2 items):", screen);
            var dates = Regex.Matches(screen, @"\[PaymentDateLabel\] Label: (\S+)").Select(m => m.Groups[1].Value).ToList();
            // Expects the two seeded payments 30 and 60 days ago in that order, which is newest
            // first. The "/" in the format is replaced by the current culture's date separator.
            Assert.Equal(new[] { DateTime.Today.AddDays(-30).ToString("MM/dd/yyyy"), DateTime.Today.AddDays(-60).ToString("MM/dd/yyyy") }, dates);
        }

        [Fact]
        public void ManagePaymentMethodsDeletesACardAndAnAccount()
        {
            using var app = new AppSession();
            // Adds a checking account to GAP-200871 so that both the Credit and Checking tabs have
            // a method to delete. `Assert.Empty` at the end holds only if nothing else remains
            // stored for the policy.
            Methods(app, "GAP-200871").Add(new JsonObject
            {
                ["paymentMappingId"] = "a1b2c3d4-0002-4000-8000-000000000009", ["paymentType"] = "CheckingAccount", ["cardType"] = "Checking",
                ["number"] = "5678", ["name"] = "Alice Moreno"
            });
            SignInOnAutoPilot(app);
            var screen = app.Run("tap Billing", "tap PaymentMethods", "tap Credit", "tap Edit", "tap icon_delete");
            Assert.Contains("Are you sure you want to delete the card?", screen);
            Assert.Contains("List (0 items):", app.Run("tap Ok"));
            // "back" leaves the emptied card list for the method-type choice. The account delete's
            // result is read without tapping "Ok".
            screen = app.Run("back", "tap Checking", "tap Edit", "tap icon_delete");
            Assert.Contains("List (0 items):", screen);
            Assert.Empty(Methods(app, "GAP-200871"));
        }
    }
}
