/*
 * Checks start-up routing: a fresh session opens at the landing view, signing in reaches the
 * billing dashboard inside the tabs, and a restart after the sleep command returns there.
 */
using Xunit;

namespace Galbera.ServicingPortal.Mobile.Tests
{
    public class StartTests
    {
        [Fact]
        public void SignedOutOpensAtLandingAndASignedInRestartOpensAtTheTabs()
        {
            using var app = new AppSession();
            Assert.Contains("LandingView]", AppSession.Title(app.Screen));

            app.SignIn("alice@galbera.example", "Alice#2024");
            Assert.Contains("TabView > BillingDashBoardView]", AppSession.Title(app.Screen));

            app.Run("sleep");
            Assert.Contains("TabView > BillingDashBoardView]", AppSession.Title(app.Restart()));
        }
    }
}
