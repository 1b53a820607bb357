// Stand-in for Xamarin.Essentials.Implementation (not served here): the interfaces handed on to the static device APIs.
using System;
using System.Threading.Tasks;
using Xamarin.Essentials.Interfaces;

namespace Xamarin.Essentials.Implementation
{
    public class ConnectivityImplementation : IConnectivity
    {
        public NetworkAccess NetworkAccess => Connectivity.NetworkAccess;
        public event EventHandler<ConnectivityChangedEventArgs> ConnectivityChanged
        {
            add => Connectivity.ConnectivityChanged += value;
            remove => Connectivity.ConnectivityChanged -= value;
        }
    }

    public class SecureStorageImplementation : ISecureStorage
    {
        public Task<string> GetAsync(string key) => SecureStorage.GetAsync(key);
        public Task SetAsync(string key, string value) => SecureStorage.SetAsync(key, value);
        public bool Remove(string key) => SecureStorage.Remove(key);
    }

    public class PreferencesImplementation : IPreferences
    {
        public string Get(string key, string defaultValue) => Preferences.Get(key, defaultValue);
        public void Set(string key, string value) => Preferences.Set(key, value);
    }

    public class DeviceInfoImplementation : IDeviceInfo { }

    public class FileSystemImplementation : IFileSystem
    {
        public string CacheDirectory => FileSystem.CacheDirectory;
        public string AppDataDirectory => FileSystem.AppDataDirectory;
    }

    public class VersionTrackingImplementation : IVersionTracking
    {
        public bool IsFirstLaunchEver => VersionTracking.IsFirstLaunchEver;
    }

    public class AppInfoImplementation : IAppInfo
    {
        public string VersionString => AppInfo.VersionString;
        public string BuildString => AppInfo.BuildString;
    }

    public class BrowserImplementation : IBrowser
    {
        public Task OpenAsync(string uri, BrowserLaunchMode launchMode) => OpenAsync(new Uri(uri), launchMode);

        /// <summary>
        /// Only records the request and opens nothing, unlike Xamarin.Essentials' Browser, which
        /// launches the page.
        /// </summary>
        public Task OpenAsync(Uri uri, BrowserLaunchMode launchMode)
        {
            DeviceRecorder.Record("Browser", uri.AbsoluteUri, launchMode.ToString());
            return Task.CompletedTask;
        }
    }

    public class PhoneDialerImplementation : IPhoneDialer
    {
        /// <summary>
        /// Records the number without opening a dialer. Xamarin.Essentials shows the dialer and
        /// throws FeatureNotSupportedException where there is none.
        /// </summary>
        public void Open(string number)
        {
            if (string.IsNullOrWhiteSpace(number)) throw new ArgumentNullException(nameof(number));
            DeviceRecorder.Record("PhoneDialer", number);
        }
    }

    public class EmailImplementation : IEmail
    {
        /// <summary>
        /// Records the recipients and subject only: no composer opens and the body is dropped.
        /// </summary>
        public Task ComposeAsync(EmailMessage message)
        {
            DeviceRecorder.Record("Email", string.Join(";", message?.To ?? new System.Collections.Generic.List<string>()), message?.Subject);
            return Task.CompletedTask;
        }
    }

    public class MainThreadImplementation : IMainThread
    {
        public void BeginInvokeOnMainThread(Action action) => MainThread.BeginInvokeOnMainThread(action);
    }
}
