/*
 * Declares read-write application preferences: remember-me, the current theme, and a policy ID
 * card dialog flag.
 */
using Galbera.ServicingPortal.Mobile.Core.Enums;

namespace Galbera.ServicingPortal.Mobile.Core.Services.Preferences
{
    public interface IApplicationPreferenceService
    {
        bool RememberMe { get; set; }
        Theme CurrrentTheme { get; set; }

        bool DontShowPolicyIdCardDialog { get; set; }
    }
}
