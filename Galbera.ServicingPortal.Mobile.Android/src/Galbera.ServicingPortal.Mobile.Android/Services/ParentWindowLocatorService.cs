/*
 * Hands out the current main activity as the parent window object, or null before its first
 * OnCreate.
 */
using Galbera.ServicingPortal.Mobile.Core.Services.PlatformServices;

namespace Galbera.ServicingPortal.Mobile.Android.Services
{
    public class ParentWindowLocatorService : IParentWindowLocatorService
    {
        public object GetCurrentParentWindow()
        {
            return MainActivity.Instance;
        }
    }
}
