/*
 * Reports fingerprint availability from the fingerprint plugin, blocking until its async check
 * finishes; the type is "Fingerprint" when available, else "None".
 */
using Galbera.ServicingPortal.Mobile.Core.Services.PlatformServices;
using Plugin.Fingerprint;

namespace Galbera.ServicingPortal.Mobile.Android.Services
{
    public class BiometricService : IBiometricService
    {
        public bool IsBiometricAvailable()
        {
            return CrossFingerprint.Current.IsAvailableAsync().Result;
        }

        public string GetBiometricType()
        {
            return IsBiometricAvailable() ? "Fingerprint" : "None";
        }
    }
}
