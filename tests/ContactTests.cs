/*
 * Exercises live chat, the contact and claims screens, the QA settings screen and analytics by
 * driving AppSession. It also reaches past the screens into the app's Prism container to read the
 * session store, the chat manager and the local cache. Chat tests compare what the screen shows
 * with the transcript the chat server keeps for the session's participant. Several tests set the
 * session store's or the chat session's clock back so that time appears to have passed without
 * waiting. Device hand-offs such as the dialer, email and browser are read from '>>' lines in the
 * screen text, and analytics from AppCenter's recorded events.
 */
using System;
using System.Linq;
using System.Reflection;
using Galbera.ServicingPortal.Mobile.Core;
using Galbera.ServicingPortal.Mobile.Core.Database.Cache.Interface;
using Galbera.ServicingPortal.Mobile.Core.Services.Authentication;
using Galbera.ServicingPortal.Mobile.Core.Services.GenesisChat;
using Galbera.ServicingPortal.Mobile.Core.ViewModels;
using Galbera.Servers;
using Prism.Ioc;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xunit;
using AppCenterEvents = Microsoft.AppCenter.Analytics.Analytics;

namespace Galbera.ServicingPortal.Mobile.Tests
{
    public class ContactTests
    {
        /// <summary>
        /// The caller owns the returned session and must dispose it; each test does so with using.
        /// </summary>
        static AppSession SignedIn()
        {
            var app = new AppSession();
            app.SignIn("alice@galbera.example", "Alice#2024");
            return app;
        }

        /// <summary>
        /// Reads the server-side transcript for a participant and keeps only each message's value
        /// text, agent lines included.
        /// </summary>
        static string[] Transcript(string participantId) => Chat.TranscriptOf(participantId).Select(m => (string)m["value"]).ToArray();

        // Job 13: start a chat, send (an empty send does nothing), read the agent's answers, end it with the end-chat dialog.
        [Fact]
        public void LiveChatStartsSendsReadsTheTranscriptAndEndsWithTheDialog()
        {
            using var app = SignedIn();
            app.Run("tap ChatButton", "type UserChatName Alice");
            Assert.Contains("ChatView]", AppSession.Title(app.Run("tap StartChatButton")));
            Assert.Contains("Agent: Hello Alice, you are connected to GalberaServicing.", app.Screen);
            // The participation id is taken while the chat runs, because ChatSession is cleared
            // when the chat ends, while the transcript stays readable by the id afterwards.
            var pid = App.AppContainer.Resolve<ISessionStore>().ChatSession.ParticipationId;

            // With an empty box, the send icon is disabled and the transcript still holds only the
            // agent's greeting.
            Assert.Contains("icon_send_message_disabled", app.Run("tap SendChat"));
            Assert.Equal(1, Transcript(pid).Length);

            app.Run("type ChatBox Where is my bill?", "tap SendChat", "type ChatBox Thanks", "tap SendChat");
            // Five items: the greeting, plus each of the two sent messages and the agent's echo of
            // each.
            Assert.Contains("List (5 items)", app.Screen);
            Assert.Contains("Agent: received Where is my bill?", app.Screen);
            Assert.Contains("Agent: received Thanks", app.Screen);
            // Dropping the lines that start with Agent leaves the user's messages in the order
            // they were sent.
            Assert.Equal(new[] { "Where is my bill?", "Thanks" }, Transcript(pid).Where(t => !t.StartsWith("Agent")));

            // Back during a chat does not leave directly; it opens the end-chat dialog.
            Assert.Contains("--- dialog EndChatDialogView", app.Run("tap BackArrow"));
            Assert.Contains("BillingDashBoardView]", AppSession.Title(app.Run("tap End Chat")));
            // Ending the chat adds a closing agent line as the transcript's last entry and clears
            // the chat session, so the chat button offers a new start.
            Assert.StartsWith("Agent: the chat has ended", Transcript(pid).Last());
            Assert.Null(App.AppContainer.Resolve<ISessionStore>().ChatSession);
            Assert.Contains("StartChatView]", AppSession.Title(app.Run("tap ChatButton")));
        }

        // Kept active, the chat is still there when the app comes back before chatSessionExpireTime (10 min), and ended after it.
        [Theory]
        [InlineData(5, false)]
        [InlineData(11, true)]
        public void AChatKeptActiveIsEndedWhenTheAppResumesPastTheChatTimeout(int minutesAway, bool ended)
        {
            // Five minutes away is inside the 10-minute limit and keeps the chat, while eleven
            // minutes is past it and ends the chat.
            using var app = SignedIn();
            app.Run("tap ChatButton", "type UserChatName Alice", "tap StartChatButton", "type ChatBox Hello", "tap SendChat", "tap BackArrow");
            Assert.Contains("BillingDashBoardView]", AppSession.Title(app.Run("tap Keep active")));
            var store = App.AppContainer.Resolve<ISessionStore>();
            var pid = store.ChatSession.ParticipationId;
            // Written between sleep and resume, this moves the moment the app left back by
            // minutesAway.
            app.Run("sleep");
            store.AppBackgroundTime = DateTime.Now.AddMinutes(-minutesAway);
            Assert.Contains("BillingDashBoardView]", AppSession.Title(app.Run("resume")));
            Assert.Equal(ended, Transcript(pid).Last().StartsWith("Agent: the chat has ended"));
            var chat = app.Run("tap ChatButton");
            Assert.Contains(ended ? "StartChatView]" : "ChatView]", AppSession.Title(chat));
            // When the chat was kept, reopening it shows the earlier exchange again.
            if (!ended) Assert.Contains("Agent: received Hello", chat);
        }

        // Losing the connection during a chat shows the app's dialog, ends the chat and goes back to the start; offline, no chat starts.
        [Fact]
        public void LosingTheConnectionEndsTheChatAndOfflineNoChatStarts()
        {
            using var app = SignedIn();
            app.Run("tap ChatButton", "type UserChatName Alice", "tap StartChatButton");
            var store = App.AppContainer.Resolve<ISessionStore>();
            // The finally block restores Internet access, so a failed assertion still leaves
            // connectivity on for the tests that follow.
            try
            {
                // The change is posted to the main thread, and the one-second wait gives the app
                // time to show its one-button dialog and drop the chat session.
                Device.BeginInvokeOnMainThread(() => Connectivity.NetworkAccess = NetworkAccess.None);
                Assert.Contains("--- dialog DialogWithOneButtonView", app.Run("wait 1"));
                Assert.Null(store.ChatSession);
                Assert.Contains("BillingDashBoardView]", AppSession.Title(app.Run("tap Ok")));
                app.Run("tap ChatButton", "type UserChatName Alice");
                // While offline, starting a chat is refused with the same dialog and no session is
                // created.
                Assert.Contains("--- dialog DialogWithOneButtonView", app.Run("tap StartChatButton"));
                Assert.Null(store.ChatSession);
            }
            finally { Connectivity.NetworkAccess = NetworkAccess.Internet; }
        }

        // A chat kept active in the background warns a minute before chatsessionExpireTimeInMinutes (15) and then ends; the chat's clock is set back as if the time had passed.
        [Fact]
        public void AChatIdleInTheBackgroundWarnsAMinuteBeforeItsTimeAndThenEnds()
        {
            using var app = SignedIn();
            app.Run("tap ChatButton", "type UserChatName Alice", "tap StartChatButton", "tap BackArrow", "tap Keep active");
            // The chat manager keeps its session in a private field, so reflection is used to
            // reach it and backdate its activity time.
            var session = (ChatSession)typeof(ChatManager).GetField("_chatSession", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(App.AppContainer.Resolve<IChatManager>());
            // 14.5 idle minutes falls inside the last minute before the 15-minute limit. The next
            // waits raise the warning, but the chat stays open.
            session.LastActivityTimeStamp = DateTime.Now.AddMinutes(-14.5);
            Assert.Contains("The chat session will be terminated within a minute", app.Run("wait 2"));
            app.Run("tap Ok");
            Assert.False(Transcript(session.ParticipationId).Last().StartsWith("Agent: the chat has ended"));
            // 15.5 idle minutes is past the limit, so the next wait ends the chat.
            session.LastActivityTimeStamp = DateTime.Now.AddMinutes(-15.5);
            app.Run("wait 2");
            Assert.StartsWith("Agent: the chat has ended", Transcript(session.ParticipationId).Last());
            Assert.Contains("StartChatView]", AppSession.Title(app.Run("tap ChatButton")));
        }

        // A link in the chat opens in the device's browser after the "are you sure" dialog.
        [Fact]
        public void AChatLinkOpensTheBrowserAfterTheDialog()
        {
            using var app = SignedIn();
            app.Run("tap ChatButton", "type UserChatName Alice", "tap StartChatButton", "type ChatBox www.galbera.example/help", "tap SendChat");
            Assert.Contains("Links open outside the app", app.Run("tap www.galbera.example/help"));
            Assert.Contains(">> Browser: http://www.galbera.example/help (External)", app.Run("tap OkButtonText"));
        }

        // Job 14: contact us, customer service, claims contact, report a claim (what to expect) and roadside hand the device the right number and address.
        [Fact]
        public void ContactScreensHandTheDialerAndEmailTheRightNumberAndAddress()
        {
            // Every contact path below ends at the same phone number. The email subject names the
            // active policy, GPC-100234, and differs between customer service and claims.
            using var app = SignedIn();
            Assert.Contains("ContactUsView]", AppSession.Title(app.Run("tap ContactBrightway")));
            app.Run("tap CustomerService");
            Assert.Contains(">> PhoneDialer: 1-800-555-0142", app.Run("tap CallCustomerService"));
            Assert.Contains(">> Email: customerservice@bridato.example (Customer Service assistance for policy number GPC-100234)", app.Run("tap EmailAddressValue"));
            app.Run("back", "tap ClaimsService");
            Assert.Contains(">> Email: claims@bridato.example (Claims assistance for policy number GPC-100234)", app.Run("tap EmailAddressValue"));
            Assert.Contains(">> PhoneDialer: 1-800-555-0142", app.Run("tap PhoneNumberValue"));

            // Roadside is reached two ways: from Claims, where the screen has a back arrow, and
            // from the Roadside tab, where it has none.
            app.Run("back", "back", "tap Claims");
            Assert.Contains("WhatToExpectView]", AppSession.Title(app.Run("tap ReportClaim")));
            Assert.Contains(">> PhoneDialer: 1-800-555-0142", app.Run("tap StartYourClaim"));
            app.Run("back");
            Assert.Contains("[BackArrow]", app.Run("tap RoadAssistance"));
            Assert.Contains(">> PhoneDialer: 1-800-555-0142", app.Run("tap CallRoadSideAssistance"));
            Assert.Contains("ContactClaimsView]", AppSession.Title(app.Run("back", "tap ContactClaimDepartment")));
            Assert.DoesNotContain("[BackArrow]", app.Run("back", "tap Roadside"));
            Assert.Contains(">> PhoneDialer: 1-800-555-0142", app.Run("tap CallRoadSideAssistance"));
        }

        // Job 17: the QA settings button is hidden on Landing, so the screen's view model (as the app's container makes it) saves, and a new one reads back.
        [Fact]
        public void QASettingsAreSavedAndReadBackByTheScreensViewModel()
        {
            // A fresh session stays on Landing, where no QA text shows. The view model is
            // therefore resolved from the container rather than reached through the screen.
            using var app = new AppSession();
            Assert.DoesNotContain("QA", app.Screen);
            var due = new DateTime(2027, 1, 15);
            var vm = App.AppContainer.Resolve<QASettingScreenViewModel>();
            Assert.False(vm.EnableQASettings);
            vm.EnableQASettings = true;
            vm.DueDate = due;
            vm.DueAmount = "310.75";
            vm.IsCancelled = true;
            // Executing save stores the settings in the local cache; the second resolve returns a
            // new view model whose values must come from that cache.
            vm.SaveSettingCommand.Execute();

            var again = App.AppContainer.Resolve<QASettingScreenViewModel>();
            Assert.True(again.EnableQASettings);
            Assert.Equal((due, "310.75", true), (again.DueDate, again.DueAmount, again.IsCancelled));
            // The cached model keeps the cancelled flag as the lower-case status text 'cancelled'.
            Assert.Equal("cancelled", App.AppContainer.Resolve<ILocalCache>().Get<Galbera.ServicingPortal.Mobile.Core.Models.QASettingModel>(QASettingScreenViewModel.QASettingDataKey).PolicyStatus);
        }

        // Job 21: page views and taps reach AppCenter; business taps also reach Ensighten through the plug-in and its bindings (the JNI log).
        [Fact]
        public void PageViewsAndTapsReachAppCenterAndBusinessTapsTheEnsightenJniCalls()
        {
            using var app = new AppSession();
            // Start-up of the tracking plug-in is logged as a static JNI call on the very first
            // screen, before sign-in.
            Assert.Contains(">> JNI com/ensighten/Ensighten.bootstrap(Landroid/content/Context;Ljava/lang/String;Ljava/lang/String;)V static (android/app/Application@", app.Screen);
            app.SignIn("alice@galbera.example", "Alice#2024");
            // Counting the events first lets the checks below look only at the events raised by
            // these taps.
            var before = AppCenterEvents.Events.Count;
            Assert.Contains(">> JNI com/ensighten/Ensighten.trackEvent(Ljava/lang/String;)V static (\"call_cust_service\")", app.Run("tap ContactBrightway", "tap CustomerService"));
            // Calling customer service raises no JNI call, only AppCenter events.
            Assert.DoesNotContain(">> JNI", app.Run("tap CallCustomerService"));
            var names = AppCenterEvents.Events.Skip(before).Select(e => e.Name).ToList();
            Assert.Contains("Contact Us: Contact Us", names);
            Assert.Contains("call_cust_service: contact", names);
            Assert.Contains("Contact Customer Service: Contact Customer Service", names);
            // The call button's event has nothing after its ': ' separator.
            Assert.Contains("Call Customer Service Button: ", names);
            // Every new event carries the signed-in email as its user id.
            Assert.All(AppCenterEvents.Events.Skip(before), e => Assert.Equal("alice@galbera.example", e.UserId));
        }
    }
}
