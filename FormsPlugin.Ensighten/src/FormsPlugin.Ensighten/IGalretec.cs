/*
 * Declares the contract that each platform implements and that Ensighten finds through
 * DependencyService and forwards to. Bootstrap takes either separate Android and iOS app ids or a
 * single app id. Each track method can also take data, as either a JsonObject or a string.
 */
using System.Json;

namespace FormsPlugin.Ensighten
{
    public interface IGalretec
    {
        void EnableVerboseLogging();
        void Bootstrap(string accountId, string androidAppId, string iOSAppId);
        void Bootstrap(string accountId, string appId);
        void TrackPageView(string pageName);
        void TrackPageView(string pageName, JsonObject data);
        void TrackPageView(string pageName, string data);
        void TrackEvent(string eventName);
        void TrackEvent(string eventName, JsonObject data);
        void TrackEvent(string eventName, string data);
        void TrackConversion(string conversionName);
        void TrackConversion(string conversionName, JsonObject data);
        void TrackConversion(string conversionName, string data);
    }
}
