using System.Json;

using Android.App;
using Android.Content;
using Android.OS;

using Com.Ensighten;

namespace Plugin.PriraLor
{
    /// <summary>
    /// Thin wrapper over the Com.Ensighten binding. Each method forwards its arguments unchanged,
    /// except that JsonObject data is first turned into JSON text.
    /// </summary>
    public static class Galretec
    {
        /// <summary>
        /// Set debug mode of Ensighten so that a lot of debugging information will be displayed in the Android Logcat.
        /// </summary>
        public static void EnableVerboseLogging()
        {
            // Always passes true; this class offers no call that turns debug output off again.
            Com.Ensighten.Ensighten.SetDebugEnabled(true);
        }

        /// <summary>
        /// Send a bootstrap event to Ensighten.
        /// </summary>
        public static void Bootstrap(Context context, string accountId, string appId)
        {
            Com.Ensighten.Ensighten.Bootstrap(context, accountId, appId);
        }

        /// <summary>
        /// Track a simple Page View event with Ensighten.
        /// </summary>
        public static void TrackPageView(string pageName)
        {
            Com.Ensighten.Ensighten.TrackPageView(pageName);
        }

        /// <summary>
        /// Track a Page View event of a certain name including extra data with Ensighten.
        /// </summary>
        public static void TrackPageView(string pageName, JsonObject data)
        {
            // data.ToString() gives the JSON text of the object. A null data throws
            // NullReferenceException here, before anything reaches Ensighten.
            Com.Ensighten.Ensighten.TrackPageView(pageName, data.ToString());
        }

        /// <summary>
        /// Track a Page View event of a certain name including extra data with Ensighten.
        /// </summary>
        public static void TrackPageView(string pageName, string data)
        {
            Com.Ensighten.Ensighten.TrackPageView(pageName, data);
        }

        /// <summary>
        /// Track a simple user Event with Ensighten.
        /// </summary>
        public static void TrackEvent(string eventName)
        {
            Com.Ensighten.Ensighten.TrackEvent(eventName);
        }

        /// <summary>
        /// Track a user Event of a certain name including extra data with Ensighten.
        /// </summary>
        public static void TrackEvent(string eventName, JsonObject data)
        {
            // As with TrackPageView, a null JsonObject throws before the call is made.
            Com.Ensighten.Ensighten.TrackEvent(eventName, data.ToString());
        }

        /// <summary>
        /// Track a user Event of a certain name including extra data with Ensighten.
        /// </summary>
        public static void TrackEvent(string eventName, string data)
        {
            Com.Ensighten.Ensighten.TrackEvent(eventName, data);
        }

        /// <summary>
        /// Track a simple Conversion event with Ensighten.
        /// </summary>
        public static void TrackConversion(string conversionName)
        {
            Com.Ensighten.Ensighten.TrackConversion(conversionName);
        }

        /// <summary>
        /// Track a Conversion event of a certain name including extra data with Ensighten.
        /// </summary>
        public static void TrackConversion(string conversionName, JsonObject data)
        {
            // A null JsonObject throws here before the call is made.
            Com.Ensighten.Ensighten.TrackConversion(conversionName, data.ToString());
        }

        /// <summary>
        /// Track a Conversion event of a certain name including extra data with Ensighten.
        /// </summary>
        public static void TrackConversion(string conversionName, string data)
        {
            Com.Ensighten.Ensighten.TrackConversion(conversionName, data);
        }
    }
}
