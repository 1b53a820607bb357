// Stand-in for Xamarin.Essentials.Interfaces (not served here): the injectable device services App registers.
using System;
using System.Threading.Tasks;

namespace Xamarin.Essentials.Interfaces
{
    public interface IConnectivity
    {
        NetworkAccess NetworkAccess { get; }
        event EventHandler<ConnectivityChangedEventArgs> ConnectivityChanged;
    }

    public interface ISecureStorage
    {
        Task<string> GetAsync(string key);
        Task SetAsync(string key, string value);
        bool Remove(string key);
    }

    public interface IPreferences
    {
        string Get(string key, string defaultValue);
        void Set(string key, string value);
    }

    /// <summary>
    /// Declares no members here, while the Xamarin.Essentials interface exposes properties such as
    /// Model, Platform and DeviceType.
    /// </summary>
    public interface IDeviceInfo { }

    public interface IFileSystem
    {
        string CacheDirectory { get; }
        string AppDataDirectory { get; }
    }

    public interface IVersionTracking
    {
        bool IsFirstLaunchEver { get; }
    }

    public interface IAppInfo
    {
        string VersionString { get; }
        string BuildString { get; }
    }

    public interface IBrowser
    {
        Task OpenAsync(string uri, BrowserLaunchMode launchMode);
        Task OpenAsync(Uri uri, BrowserLaunchMode launchMode);
    }

    public interface IPhoneDialer
    {
        void Open(string number);
    }

    public interface IEmail
    {
        Task ComposeAsync(EmailMessage message);
    }

    public interface IMainThread
    {
        void BeginInvokeOnMainThread(Action action);
    }
}
