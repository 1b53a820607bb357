/*
 * Per-session state: session id, access token, billing profile, chat session, background time and
 * sign-in Flow, together with IsLoggedIn, two timeout checks and ClearSession.
 */
using Galbera.ServicingPortal.Mobile.Core.Core.Configurations;
using Galbera.ServicingPortal.Mobile.Core.Models;
using System;
using static Galbera.ServicingPortal.Mobile.Core.Core.Configurations.AzureB2CConfigurations;

namespace Galbera.ServicingPortal.Mobile.Core.Services.Authentication
{
    public interface ISessionStore
    {
        Guid SessionId { get; set; }

        string AccessToken { get; set; }

        BillingHomeModel UserProfile { get; set; }
        bool NoAttachedPolicy { get; set; }

        DateTime AppBackgroundTime { get; set; }
        Services.GenesisChat.ChatSession ChatSession { get; set; }

        bool IsLoggedIn();

        void ClearSession();

        /// <summary>
        /// Neither timeout check takes arguments, so any time they compare must come from state
        /// held in the store.
        /// </summary>
        bool IsSessionTimedOut();
        bool IsChatSessionTimedOut();
        Flow SignInFlow { get; set; }
    }
}
