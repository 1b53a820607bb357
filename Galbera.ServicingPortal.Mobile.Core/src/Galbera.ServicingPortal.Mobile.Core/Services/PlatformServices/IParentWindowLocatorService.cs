/*
 * Declares a platform contract that returns the current parent window, typed only as object.
 */
namespace Galbera.ServicingPortal.Mobile.Core.Services.PlatformServices
{
    public interface IParentWindowLocatorService
    {
        object GetCurrentParentWindow();
    }
}
