/*
 * Default is the only member, with value 0.
 */
namespace Galbera.ServicingPortal.Mobile.Core.Enums
{
    public enum Theme
    {
        Default
    }
}
