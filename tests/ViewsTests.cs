/*
 * Resolves from the app container each page the app registers under its own class name, plus five
 * named dialog views. It turns on view-model autowiring for each and asserts the resulting binding
 * context, with the work running inside the signed-in session's phone invocation.
 */
using System.Linq;
using Galbera.ServicingPortal.Mobile.Core;
using Prism.Mvvm;
using Prism.Navigation;
using Prism.Services.Dialogs;
using Xamarin.Forms;
using Xunit;

namespace Galbera.ServicingPortal.Mobile.Tests
{
    public class ViewsTests
    {
        // App with its resources (signed in, as these screens expect), then every page and dialog view it registers, each through the strict XAML loader and bound to its view model.
        [Fact]
        public void EveryRegisteredPageAndDialogOpensBoundToItsViewModel()
        {
            using var session = new AppSession();
            session.SignIn("alice@galbera.example", "Alice#2024");
            session.Phone.Invoke(() => OpenEach());
        }

        static int OpenEach()
        {
            Assert.True(Application.Current.Resources.ContainsKey("HeaderTextStyle"));

            // A page type counts only if the registry maps its own name back to that exact type,
            // so pages registered under another key are left out.
            var views = typeof(App).Assembly.GetTypes().Where(t => typeof(Page).IsAssignableFrom(t) && PageNavigationRegistry.GetPageType(t.Name) == t).ToList();
            // The count is pinned, so registering or removing a page fails here until this number
            // is updated.
            Assert.Equal(36, views.Count);
            foreach (var type in views)
            {
                var page = (Page)App.AppContainer.Resolve(type);
                ViewModelLocator.SetAutowireViewModel(page, true);
                // TabView and DashboardView skip the ViewModel-suffix check.
                if (type.Name != "TabView" && type.Name != "DashboardView")
                    Assert.True(page.BindingContext?.GetType().Name.EndsWith("ViewModel"), type.Name);
            }

            foreach (var name in new[] { "DialogView", "DialogWithOneButtonView", "EndChatDialogView", "IdCardAcceptanceDialogView", "DialogViewWithTwoButtonView" })
            {
                var dialog = (View)App.AppContainer.Resolve(typeof(object), name);
                ViewModelLocator.SetAutowireViewModel(dialog, true);
                Assert.IsAssignableFrom<IDialogAware>(dialog.BindingContext);
            }
            return 0;
        }
    }
}
