/*
 * Registers the Android implementations of six core service interfaces as singletons in the Prism
 * container, so each is created once and then shared. MainActivity passes an instance of this
 * class to the App constructor, and Prism calls RegisterTypes while the app starts.
 */
using Prism;
using Prism.Ioc;
using Galbera.ServicingPortal.Mobile.Android.Services;
using Galbera.ServicingPortal.Mobile.Core.Core.APIClient.Interface;
using Galbera.ServicingPortal.Mobile.Core.Helpers;
using Galbera.ServicingPortal.Mobile.Core.Services.Analytics;
using Galbera.ServicingPortal.Mobile.Core.Services.Keyboard;
using Galbera.ServicingPortal.Mobile.Core.Services.PlatformServices;

namespace Galbera.ServicingPortal.Mobile.Android
{
    public class AndroidInitializer : IPlatformInitializer
    {
        public void RegisterTypes(IContainerRegistry containerRegistry)
        {
            containerRegistry.RegisterSingleton<IHttpClientProvider, HttpClientProvider>();
            containerRegistry.RegisterSingleton<IParentWindowLocatorService, ParentWindowLocatorService>();
            // These services read MainActivity.Instance when they are called, so they need the
            // activity to exist by then.
            containerRegistry.RegisterSingleton<IAccessibilityManager, AccessibilityManager>();
            containerRegistry.RegisterSingleton<IKeyboardService, KeyboardService>();
            containerRegistry.RegisterSingleton<IBiometricService, BiometricService>();
            containerRegistry.RegisterSingleton<IFollowAnalyticsService, FollowAnalyticsService>();
        }
    }
}
