/*
 * Single entry point that sets up root navigation; it takes and returns nothing.
 */
namespace Galbera.ServicingPortal.Mobile.Core.Services.Navigation
{
    public interface ICustomNavigationService
    {
        void InitalizeRootNavigation();
    }
}
