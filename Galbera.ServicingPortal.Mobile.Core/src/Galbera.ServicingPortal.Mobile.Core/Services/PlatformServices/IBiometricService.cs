/*
 * Declares a platform contract that reports biometric availability and the biometric type as a
 * string.
 */
namespace Galbera.ServicingPortal.Mobile.Core.Services.PlatformServices
{
    public interface IBiometricService
    {
        bool IsBiometricAvailable();
        string GetBiometricType();
    }
}
