/*
 * Applies and persists the app theme. LoadTheme reads the stored Theme preference and passes it to
 * ChangeTheme. ChangeTheme clears the application's merged resource dictionaries, saves the theme
 * and adds a DefaultTheme dictionary.
 */
using Galbera.ServicingPortal.Mobile.Core.Enums;
using Galbera.ServicingPortal.Mobile.Core.Services.Preferences;
using Galbera.ServicingPortal.Mobile.Core.Themes;
using Xamarin.Forms;

namespace Galbera.ServicingPortal.Mobile.Core.Services.Themes
{
    public class ThemeService : IThemeService
    {
        private readonly IApplicationPreferenceService _applicationPreferenceService;

        public ThemeService(IApplicationPreferenceService applicationPreferenceService)
        {
            _applicationPreferenceService = applicationPreferenceService;
        }
        public void ChangeTheme(Theme theme)
        {

            var appResources = Application.Current.Resources.MergedDictionaries;

            // If there is no merged dictionary collection, nothing is cleared and the preference
            // is not saved either.
            if (appResources != null)
            {
                appResources.Clear();
                _applicationPreferenceService.CurrrentTheme = theme;
                // The same DefaultTheme dictionary is added whatever Theme value was passed. Only
                // the stored preference reflects the argument.
                appResources.Add(new DefaultTheme());
            }

        }

        public void LoadTheme()
        {
            var theme = CurrentTheme();
            ChangeTheme(theme);
        }
        public Theme CurrentTheme()
        {
            return _applicationPreferenceService.CurrrentTheme;
        }
    }
}
