/*
 * Hides the soft keyboard for the main activity's window, and does nothing when the activity or
 * its input method manager is unavailable.
 */
using Android.Content;
using Android.Views.InputMethods;
using Galbera.ServicingPortal.Mobile.Core.Services.Keyboard;

namespace Galbera.ServicingPortal.Mobile.Android.Services
{
    public class KeyboardService : IKeyboardService
    {
        public void HideKeyboard()
        {
            var activity = MainActivity.Instance;
            var inputMethodManager = activity?.GetSystemService(Context.InputMethodService) as InputMethodManager;
            if (inputMethodManager != null)
            {
                // When no view has focus, the decor view still supplies a window token.
                var focusedView = activity.CurrentFocus ?? activity.Window.DecorView;
                inputMethodManager.HideSoftInputFromWindow(focusedView.WindowToken, HideSoftInputFlags.None);
            }
        }
    }
}
