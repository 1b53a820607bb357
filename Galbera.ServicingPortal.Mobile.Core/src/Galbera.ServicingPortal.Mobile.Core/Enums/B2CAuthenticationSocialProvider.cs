/*
 * Social providers passed to IB2CAuthenticationService.SignInUpWithSocialAsync; Facebook is 0.
 */
namespace Galbera.ServicingPortal.Mobile.Core.Enums
{
    public enum B2CAuthenticationSocialProvider
    {
        Facebook,
        Google,
        Apple
    }
}
