/*
 * Asks the screen reader to speak a text through the main activity's window, and does nothing
 * before that activity exists.
 */
using Galbera.ServicingPortal.Mobile.Core.Helpers;

namespace Galbera.ServicingPortal.Mobile.Android.Services
{
    public class AccessibilityManager : IAccessibilityManager
    {
        public void AnnounceAccessibility(string speakText)
        {
            MainActivity.Instance?.Window.DecorView.AnnounceForAccessibility(speakText);
        }
    }
}
