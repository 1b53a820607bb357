/*
 * Names six configuration types; Prod has the default value 0.
 */
namespace Galbera.ServicingPortal.Mobile.Core.Enums
{
    public enum AppConfigurationType
    {
        Prod,
        QA,
        UAT,
        Dev,
        Debug,
        RELEASE_SL
    }
}
