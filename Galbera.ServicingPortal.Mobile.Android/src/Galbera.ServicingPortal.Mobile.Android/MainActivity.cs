/*
 * Starts the Xamarin.Forms app from a single portrait launcher activity. It publishes itself as
 * Instance for the platform services, initializes Forms and a plugin, installs two analytics
 * services, and then loads App with the Android registrations. The listed configuration changes
 * are handled by the running activity instead of recreating it.
 */
using System.Collections.Generic;
using Android.App;
using Android.Content.PM;
using Android.OS;
using Galbera.ServicingPortal.Mobile.Core;
using Galbera.ServicingPortal.Mobile.Core.Services.Analytics;

namespace Galbera.ServicingPortal.Mobile.Android
{
    [Activity(Label = "Galbera", Theme = "@style/MainTheme", MainLauncher = true, ScreenOrientation = ScreenOrientation.Portrait,
        ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation | ConfigChanges.UiMode | ConfigChanges.ScreenLayout | ConfigChanges.SmallestScreenSize)]
    public class MainActivity : global::Xamarin.Forms.Platform.Android.FormsAppCompatActivity
    {
        private const string AppCenterSecret = "android=3c9f6a2e-5b1d-4e8a-9f27-6d0b8c4e1a73";

        internal static MainActivity Instance { get; private set; }

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            // Set before LoadApplication so that services resolved during app startup can already
            // reach the activity.
            Instance = this;

            global::Xamarin.Forms.Forms.Init(this, savedInstanceState);
            FormsPlugin.PriraLor.Galretec.Init();
            Analytics.SetAnalytics(new List<IAnalyticsService>
            {
                new AppCenterAnalyticsService(AppCenterSecret),
                new EnsightenAnalyticsService()
            });

            LoadApplication(new App(new AndroidInitializer()));
        }
    }
}
