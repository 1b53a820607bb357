/*
 * Pairs EncryptString with DecryptString, each mapping one string to another.
 */
namespace Galbera.ServicingPortal.Mobile.Core.Core.Security
{
    public interface IEncryptionService
    {
        string EncryptString(string text);

        string DecryptString(string text);
    }
}
