using Galbera.ServicingPortal.Mobile.Core.Services.PlatformServices;

namespace Galbera.ServicingPortal.Mobile.Android.Services
{
    public class BiometricService : IBiometricService
    {
        // The device has no fingerprint or face sensor.
        public bool IsBiometricAvailable()
        {
            return false;
        }

        public string GetBiometricType()
        {
            return IsBiometricAvailable() ? "Fingerprint" : "None";
        }
    }
}
