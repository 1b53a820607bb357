// Stand-in for Plugin.Fingerprint (not served here): this device has no fingerprint/face sensor, so every request answers NotAvailable.
using System.Threading.Tasks;
using Plugin.Fingerprint.Abstractions;

namespace Plugin.Fingerprint.Abstractions
{
    /// <summary>
    /// CrossFingerprint.Current is a fixed NoSensorFingerprint. Its IsAvailableAsync gives false
    /// and AuthenticateAsync reports NotAvailable without prompting, whereas the real plugin
    /// queries the platform's biometric hardware.
    /// </summary>
    public enum FingerprintAuthenticationResultStatus { Unknown, Succeeded, NotAvailable }

    public class AuthenticationRequestConfiguration
    {
        public AuthenticationRequestConfiguration(string title, string reason)
        {
            Title = title;
            Reason = reason;
        }

        public string Title { get; }
        public string Reason { get; }
    }

    public class FingerprintAuthenticationResult
    {
        public bool Authenticated => Status == FingerprintAuthenticationResultStatus.Succeeded;
        public FingerprintAuthenticationResultStatus Status { get; set; }
        public string ErrorMessage { get; set; }
    }

    public interface IFingerprint
    {
        Task<bool> IsAvailableAsync(bool allowAlternativeAuthentication = false);
        Task<FingerprintAuthenticationResult> AuthenticateAsync(AuthenticationRequestConfiguration authRequestConfig);
    }
}

namespace Plugin.Fingerprint
{
    public class NoSensorFingerprint : IFingerprint
    {
        public Task<bool> IsAvailableAsync(bool allowAlternativeAuthentication = false) => Task.FromResult(false);

        public Task<FingerprintAuthenticationResult> AuthenticateAsync(AuthenticationRequestConfiguration authRequestConfig) =>
            Task.FromResult(new FingerprintAuthenticationResult
            {
                Status = FingerprintAuthenticationResultStatus.NotAvailable,
                ErrorMessage = "No biometric sensor on this device."
            });
    }

    public static class CrossFingerprint
    {
        public static IFingerprint Current { get; } = new NoSensorFingerprint();
    }
}
