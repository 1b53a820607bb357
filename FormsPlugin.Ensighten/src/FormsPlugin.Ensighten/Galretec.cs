/*
 * Gives shared code a static entry point for page-view, event and conversion tracking, and passes
 * each call unchanged to a platform implementation of IGalretec. That implementation is looked up
 * once, through the Xamarin.Forms DependencyService, when this class is first used, and all
 * methods share it. Each overload passes its arguments straight through, so any checks on
 * arguments or on call order belong to that implementation.
 */
using System.Json;

namespace FormsPlugin.Ensighten
{
    public static class Ensighten
    {
        /// <summary>
        /// The lookup runs during type initialization. If no IGalretec implementation is registered
        /// with DependencyService by then, Get returns null and every method below throws
        /// NullReferenceException.
        /// </summary>
        private static readonly IGalretec galretec =
            Xamarin.Forms.DependencyService.Get<IGalretec>();

        public static void Bootstrap(string accountId, string androidAppId, string iOSAppId)
        {
            galretec.Bootstrap(accountId, androidAppId, iOSAppId);
        }

        public static void Bootstrap(string accountId, string appId)
        {
            galretec.Bootstrap(accountId, appId);
        }

        public static void EnableVerboseLogging()
        {
            galretec.EnableVerboseLogging();
        }

        public static void TrackPageView(string pageName)
        {
            galretec.TrackPageView(pageName);
        }

        public static void TrackPageView(string pageName, JsonObject data)
        {
            galretec.TrackPageView(pageName, data);
        }

        public static void TrackPageView(string pageName, string data)
        {
            galretec.TrackPageView(pageName, data);
        }

        public static void TrackEvent(string eventName)
        {
            galretec.TrackEvent(eventName);
        }

        public static void TrackEvent(string eventName, JsonObject data)
        {
            galretec.TrackEvent(eventName, data);
        }

        public static void TrackEvent(string eventName, string data)
        {
            galretec.TrackEvent(eventName, data);
        }

        public static void TrackConversion(string conversionName)
        {
            galretec.TrackConversion(conversionName);
        }

        public static void TrackConversion(string conversionName, JsonObject data)
        {
            galretec.TrackConversion(conversionName, data);
        }

        public static void TrackConversion(string conversionName, string data)
        {
            galretec.TrackConversion(conversionName, data);
        }
    }
}
