/*
 * Single call to hide the on-screen keyboard.
 */
namespace Galbera.ServicingPortal.Mobile.Core.Services.Keyboard
{
    public interface IKeyboardService
    {
        void HideKeyboard();
    }
}
