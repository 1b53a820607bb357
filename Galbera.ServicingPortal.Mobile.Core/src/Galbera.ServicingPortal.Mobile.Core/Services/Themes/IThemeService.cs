/*
 * Declares a theme contract that changes, loads and queries the current Theme value.
 */
using Galbera.ServicingPortal.Mobile.Core.Enums;

namespace Galbera.ServicingPortal.Mobile.Core.Services.Themes
{
    public interface IThemeService
    {
        void ChangeTheme(Theme theme);

        void LoadTheme();

        Theme CurrentTheme();
    }
}
