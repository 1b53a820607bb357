/*
 * Single call that announces a text for accessibility.
 */
namespace Galbera.ServicingPortal.Mobile.Core.Helpers
{
    public interface IAccessibilityManager
    {
        void AnnounceAccessibility(string speakText);
    }
}
